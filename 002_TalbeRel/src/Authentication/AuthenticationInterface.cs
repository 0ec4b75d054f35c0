/*
 * Declares a password hashing delegate, a byte-or-string authentication contract, and a password
 * setter contract.
 */
namespace TalbeRel.Authentication
{
	public delegate string CreateHashStringCallback(string password);


	public interface IAuthentication
	{
		byte[] Data { get; }
		bool DataExists { get; }
		bool Authenticate(byte[] data);
		bool Authenticate(string str);
	}

	public interface IPasswordAuthentication
	{
		void SetPassword(string password);
	}
}
