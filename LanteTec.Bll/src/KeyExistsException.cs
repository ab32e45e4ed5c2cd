using System;

namespace LanteTec.Bll
{
    /// <summary>
    /// Thrown by an insert whose key is already stored.
    /// </summary>
    public class KeyExistsException : Exception
    {
        public KeyExistsException(string message)
            : base(message)
        {

        }
    }

    /// <summary>
    /// Thrown by an update or void whose record is no longer stored.
    /// </summary>
    public class KeyNotExistsException : Exception
    {
        public KeyNotExistsException(string message)
            : base(message)
        {

        }
    }
}
