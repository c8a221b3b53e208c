namespace pd.net.classes
{
	using System;
	using System.Security.Cryptography;
	using System.Web.Security;

	/// <summary>
	/// The password hash kept in Users.config: "iterations:salt:hash", PBKDF2 (HMAC-SHA256) over a
	/// random salt, in base 64. The installer compiles this file too, so every writer and the sign-in
	/// use the same form.
	/// </summary>
	public class PasswordHash
	{
		private const int Iterations = 100000;

		public static string Hash(string password)
		{
			byte[] salt = new byte[16];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes(salt);
			}
			return Iterations + ":" + Convert.ToBase64String(salt) + ":" + Derive(password, salt, Iterations);
		}

		public static bool Verify(string password, string stored)
		{
			string[] parts = stored.Split(':');
			if (parts.Length != 3)
			{
				// an entry written before salted hashes: the SHA1 of the password
				return stored == FormsAuthentication.HashPasswordForStoringInConfigFile(password, "SHA1");
			}
			return parts[2] == Derive(password, Convert.FromBase64String(parts[1]), Int32.Parse(parts[0]));
		}

		private static string Derive(string password, byte[] salt, int iterations)
		{
			using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, salt, iterations, HashAlgorithmName.SHA256))
			{
				return Convert.ToBase64String(pbkdf2.GetBytes(32));
			}
		}
	}
}
