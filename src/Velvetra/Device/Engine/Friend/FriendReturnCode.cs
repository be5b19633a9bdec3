namespace Velvetra.Device.Engine.Friend
{
	/// <summary>
	/// Enumerates the response codes that will points the type of error that occurred when setting the invitation code.
	/// </summary>
	public enum FriendReturnCode
	{
		/// <summary>
		/// Success is zero, so default(FriendReturnCode) means success.
		/// </summary>
		Success,
		InvalidParameter,
		InvalidProductGuid,
		ProductNotFound,
		InvalidDeviceTypeCode,
		InvalidDeviceString,
		InvalidVelvetraId,
		AuthTokenExpired,
		FacebookNeedsReuath,
	}
}
