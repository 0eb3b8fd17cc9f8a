// Stand-in for the Windows registry reader (Read64bitRegistryFrom32bitApp) the game reads its
// serial with: there is no registry here, so every key is missing (null).
namespace Read64bitRegistryFrom32bitApp
{
	public enum RegHive
	{
		HKEY_LOCAL_MACHINE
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
