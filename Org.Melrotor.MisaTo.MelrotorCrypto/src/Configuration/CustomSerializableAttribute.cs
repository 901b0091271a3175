using System;

namespace Org.Melrotor.MisaTo.MelrotorCrypto.Configuration
{
    /// <summary>
    /// Marks a class whose marked fields, private ones included, CustomXmlSettingsProvider
    /// writes and reads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
    public class CustomSerializableAttribute : Attribute
    {
    }
}
