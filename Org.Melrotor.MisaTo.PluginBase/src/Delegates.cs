namespace Org.Melrotor.MisaTo.PluginBase.Delegates
{
    /// <summary>
    /// Delegate types the host and the plugins hand each other through getProperty and
    /// setProperty.
    /// </summary>
    public delegate void Proc();
    public delegate void Proc<T>(T arg);
    public delegate void Proc<T1, T2>(T1 arg1, T2 arg2);
    public delegate TResult Func<TResult>();
    public delegate TResult Func<T, TResult>(T arg);
}
