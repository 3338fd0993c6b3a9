/*
 * Enumerates two dialog modes; the second implicitly equals 1.
 */
namespace NativeDialogModes {

	public enum eModes{

		WEBVIEW_DIALOG_MODE = 0,
		FAST_APP_SWITCH_SHARE_DIALOG, 
	}
}
