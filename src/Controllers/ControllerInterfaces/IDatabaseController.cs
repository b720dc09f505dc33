namespace ObleNex.Controllers.ControllerInterfaces
{
    internal interface IDatabaseController : IBaseController
    {
    }
}
