namespace CallbackType
{
    /// <summary>
    /// A "done" callback with no argument.
    /// </summary>
    public delegate void CallbackV();
}
