// Stand-in for the Windows registry reader (Read64bitRegistryFrom32bitApp) the game reads its
// serial with: there is no registry here, so every key is missing (null).
namespace Read64bitRegistryFrom32bitApp
{
	public enum RegHive
	{
		HKEY_CLASSES_ROOT,
		HKEY_CURRENT_USER,
		HKEY_LOCAL_MACHINE,
		HKEY_USERS,
		HKEY_CURRENT_CONFIG
	}

	public static class RegistryWOW6432
	{
		public static string GetRegKey64(RegHive hive, string keyName, string valueName)
		{
			return null;
		}

		public static string GetRegKey32(RegHive hive, string keyName, string valueName)
		{
			return null;
		}
	}
}
