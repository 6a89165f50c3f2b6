/*
 * Login credential kinds: text password 0, fingerprint 1.
 */
namespace RALTEVEX.Domain.Common
{
    public enum PasswordType : int
    {
        Text=0,
        Finger=1,
    }
}
