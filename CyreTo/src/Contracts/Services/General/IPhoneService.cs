/*
 * MakePhoneCall takes no number, so the implementation must supply it.
 */
namespace CyreTo.Contracts.Services.General
{
    public interface IPhoneService
    {
        void MakePhoneCall();
    }
}
