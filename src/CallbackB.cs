namespace CallbackType
{
    /// <summary>
    /// A callback taking a flag, such as "loaded" or "done".
    /// </summary>
    public delegate void CallbackB(bool isDone);
}
