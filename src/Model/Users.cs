/*
 * Data shape of a user, with walked distance and flag seconds kept as text.
 */
using System;

namespace AirsoftFunctionApp.Model
{
    public class Users
    {
        public Guid UserID { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public double KmWalked { get; set; }
        public string SecondsAtFlag { get; set; }
    }
}
