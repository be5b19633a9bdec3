/*
 * Enumerates two dialog modes: WEBVIEW_DIALOG_MODE is 0 and FAST_APP_SWITCH_SHARE_DIALOG is 1.
 */
namespace NativeDialogModes
{
	public enum eModes
	{
		WEBVIEW_DIALOG_MODE,
		FAST_APP_SWITCH_SHARE_DIALOG
	}
}
