namespace ObleNex.Controllers.ControllerInterfaces.Creatives
{
    /// <summary>
    /// A loader that gathers one ad type's parts into its bundle.
    /// </summary>
    internal interface ICreativeBundleLoaderController
    {
    }
}
