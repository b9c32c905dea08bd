/*
 * Declares the receiver of raw bytes, with a simple-protocol switch and a cleanup call.
 */
namespace Galletro.Client.Core.Net
{
    public interface INetDataProcesser
    {

        void SetSimpleProtocol( bool bUseSampleProtocol );
        bool IsUseSimpleProtocol();
        void OnReciveData(byte[] data, int offset, int nLen);
        void CleanUp();
    }
}
