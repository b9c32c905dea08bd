/*
 * Declares the callback that receives a login result and an error code string.
 */
namespace Galletro.Client.Logic
{
    public delegate void LoginCallback(EmLoginResult result, string errorCode);
}
