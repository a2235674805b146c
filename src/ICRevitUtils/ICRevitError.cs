using System;

namespace ICRevitUtils
{
    /// <summary>
    /// An error of the add-in itself, carrying the message shown to the user.
    /// </summary>
    public class ICRevitError : Exception
    {
        public ICRevitError(string message) : base(message) { }
    }
}
