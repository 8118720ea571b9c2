/*
 * Carries the email address entered for a password recovery.
 */
using System;

namespace Core
{
    public class RecoverPasswordEventArgs : EventArgs
    {
        public RecoverPasswordEventArgs()
        {
        }

        public string Email
        {
            get;
            set;
        }
    }
}
