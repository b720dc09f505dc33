using System.Collections.Generic;

namespace ObleNex.Controllers.ControllerInterfaces.Privacy
{
    // ReSharper disable once InconsistentNaming
    internal interface ICoppaController : IBaseController
    {
        IDictionary<string, string> GetDataAsDictionary();
    }
}
