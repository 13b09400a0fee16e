namespace Xamarin.CommunityToolkit.Initializer
{
    /// <summary>
    /// This calls the initialization of the XCT:
    /// Xamarin.CommunityToolkit.Helpers.XCT.Init()
    /// </summary>
    internal sealed class XCTInitCaller
    {
        /// <summary>
        /// Wraps the toolkit's one-time initialization call so it can be invoked from the app's
        /// startup path.
        /// </summary>
        public void CallInit()
        {
            Xamarin.CommunityToolkit.Helpers.XCT.Init();
        }
    }
}
