namespace Velvetra.Device.Engine.Content
{
    /// <summary>
	/// Method that will be raised when the bundle is loaded.
	/// </summary>
	public delegate void BundleLoaded (object sender, LoadBundleArgs e);
	
	/// <summary>
	/// Enumerates the available content types.
	/// </summary>
	public enum ContentType
	{
		/// <summary>
		/// GetResource takes these values to say what kind of resource to return. The numbers are
		/// implicit, so Texture is zero and the rest follow in declaration order. Inserting or
		/// reordering members renumbers them. Any value that was stored or passed as a number would
		/// then point to a different type.
		/// </summary>
		Texture,
		Sound,
		Music,
		Text,
	}

    /// <summary>
	/// Provides content manipulations needed from the presentation layer.
	/// This intarface is used to manage the resources that will be used in the game.
	/// </summary>
    public interface IContentManager
	{
		/// <summary>
		/// Event raised when the bundle is loaded.
		/// </summary>
		event BundleLoaded OnBundleLoaded;
		/// <summary>
		/// Determine if is loading assets.
		/// </summary>
		bool IsLoading { get; }
		/// <summary>
		/// Loads the bundle.
		/// </summary>
		/// <param name="identifier">
		/// Identified that will be in the folder with the bundle name.
		/// </param>
		void LoadBundle (string identifier);
        /// <summary>
		/// Gets the resource.
		/// </summary>
		/// <returns>
		/// The resource.
		/// </returns>
		/// <param name='resourceIdentifier'>
		/// Resource identifier.
		/// </param>
		/// <param name='contentType'>
		/// Resource type.
		/// </param>
        object GetResource (string resourceIdentifier, ContentType contentType);
		/// <summary>
		/// Unloads the bundle.
		/// </summary>
		/// <param name='identifier'>
		/// Identified that will be in the folder with the bundle name.
		/// </param>
		void UnloadBundle (string identifier);
		/// <summary>
		/// Unloads all bundles.
		/// </summary>
		void UnloadAllBundles ();
		/// <summary>
		/// Adds the bundle.
		/// </summary>
		/// <param name='bundleName'>
		/// bundle name.
		/// </param>
		/// <param name='bundle'>
		/// Bundle.
		/// </param>
		void AddBundle (string bundleName, object bundle);
		/// <summary>
		/// Gets the bundle count.
		/// </summary>
		/// <value>
		/// The bundle count.
		/// </value>
		int BundleCount { get; }
	}
}
