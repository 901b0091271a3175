namespace Org.Melrotor.MisaTo.Firma
{
    /// <summary>
    /// The state of a file in the list.
    /// </summary>
    enum status
    {
        None,
        Processing,
        Signing,
        Ok,
        Error
    }

    /// <summary>
    /// Where a file of the list comes from and what was written for it.
    /// </summary>
    class FileDataIO
    {
        public string inputFolder;
        public string fileIn;
        public string name;
        public string fileOut;
    }
}
