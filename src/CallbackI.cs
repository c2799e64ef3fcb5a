namespace CallbackType
{
    /// <summary>
    /// A callback taking an index.
    /// </summary>
    public delegate void CallbackI(int index);
}
