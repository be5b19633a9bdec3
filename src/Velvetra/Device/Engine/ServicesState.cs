namespace Velvetra.Device.Engine
{
    /// <summary>
    /// In order to define different approaches for get services endpoints we have defined a 
    /// services states enumerator
    /// </summary>
    public enum ServicesState
    {
        /// <summary>
        /// The default state that the package should be use when is downloaded from the web
        /// </summary>
        Default,
        /// <summary>
        /// The local state that the package should be use when game is deployed to local environment
        /// </summary>
        Local,
        /// <summary>
        /// The beta state that the package should be use when game is deployed to beta environment
        /// </summary>
        Beta,
        /// <summary>
        /// The fake state that the package should be use when the game is deployed in fake mode
        /// this state should be used since the testing environment
        /// </summary>
        Fake
    }
}
