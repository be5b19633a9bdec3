using UnityEngine;

namespace Velvetra.Device.Engine.Unity.Ad
{
	/// <summary>
	/// Defines the behavior for a banner, so the game logic can call an Advertisement provider.
	/// </summary>
	public interface IAdBehaviour
	{
		/// <summary>
		/// Hide this instance.
		/// </summary>
		void Hide();
		/// <summary>
		/// Show this instance.
		/// </summary>
		void Show();

		/// <summary>
		/// Show the specified id, x and y.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		void Show(string id, float x, float y);
	}
}
