/*
 * Takes the advertiser id and the Ashwid and returns each one only when privacy settings allow it.
 */
namespace ObleNex.Controllers.ControllerInterfaces.Privacy
{
    // ReSharper disable once InconsistentNaming
    internal interface IPrivacyController : IBaseController
    {
        string GetAdvertiserIdIfWeShould(string msaid);

        string GetAshwidIfWeShould(string ashwid);
    }
}
