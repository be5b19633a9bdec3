namespace Velvetra.Device.Engine.Network
{
	/// <summary>
	/// Defines the different vertical alignment of a Webview object.
	/// </summary>
	public enum VerticalAlignment {
		/// <summary>
		/// Top is zero, so default(VerticalAlignment) means Top.
		/// </summary>
		Top,
		Middle,
		Botttom
	}
}
