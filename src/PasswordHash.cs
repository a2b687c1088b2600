using System;
using System.Security.Cryptography;

namespace FunctionApp
{
    public static class PasswordHash
    {
        private const int Iterations = 600000;

        // Stored as iterations:salt:hash, so that a check can derive the same hash again.
        public static string Of(string password)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(16);
            byte[] hash = Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 32);
            return $"{Iterations}:{Convert.ToBase64String(salt)}:{Convert.ToBase64String(hash)}";
        }
    }
}
