/*
 * Supplies the build commit and build number from a settings asset named Version, loaded through
 * Resources on first use of Instance. If none is found, a new in-memory instance with the field
 * defaults, none-auto and 1, is used instead. Setters store the value and then call DirtyEditor.
 */
using UnityEngine;

public sealed class VersionProvider : ScriptableObject
{
	private const string versionSettingsAssetName = "Version";

	private const string versionSettingsPath = "Resources";

	private const string versionSettingsAssetExtension = ".asset";

	private static VersionProvider instance;

	[SerializeField]
	private string m_Commit = "none-auto";

	[SerializeField]
	private int m_BuildNumber = 1;

	public string Commit {
		get {
			return m_Commit;
		}
		set {
			m_Commit = value;

			DirtyEditor ();
		}
	}

	public int BuildNumber {
		get {
			return m_BuildNumber;
		}
		set {
			m_BuildNumber = value;

			DirtyEditor ();
		}
	}

	public static VersionProvider Instance {
		get {
			if (instance == null) {
				instance = Resources.Load (versionSettingsAssetName) as VersionProvider;

				if (instance == null) {
					instance = ScriptableObject.CreateInstance<VersionProvider> ();
				}
			}

			return instance;
		}
	}

	public static void DirtyEditor ()
	{
	}
}
