/// <summary>
/// One shared settings object, created on the first instance() call, holds sounds and
/// showHelpOverlay.
/// </summary>
public class GlobalSettings {
	private static GlobalSettings settings;
	public float sounds = 1;
	public bool showHelpOverlay = true;

	public static GlobalSettings instance() {
		if(settings == null) {
			settings = new GlobalSettings();
		}
		return settings;
	}
}
