// Stands for the Milenor SDK's storage service behind MilenorStorage: key/values of each account, kept in memory
// for the signed-in account; it answers at once.
using System.Collections.Generic;

internal class StorageImpl
{
	internal enum Scope
	{
		ClientWideScope,
		DistributionChannelWideScope
	}

	private static Dictionary<string, string> s_values = new Dictionary<string, string>();

	internal static void Initialize() { }
	internal static void CleanupNativeStorage() { }

	private static string Key(Scope scope, string accountId, string key)
	{
		return scope + "/" + accountId + "/" + key;
	}

	private static string Me { get { return MilenorIdentity.getSharedAccountId(); } }

	internal static void Get(Scope scope, string key, MilenorStorage.GetSuccessHandler onSuccess, MilenorStorage.GetErrorHandler onError)
	{
		string value;
		if (s_values.TryGetValue(Key(scope, Me, key), out value))
		{
			onSuccess(key, value);
		}
		else
		{
			onError(key, MilenorStorage.Error.NoSuchKeyError);
		}
	}

	internal static void Get(Scope scope, string[] accountIds, string key, MilenorStorage.GetByAccountIdHandler onSuccess, MilenorStorage.GetByAccountIdErrorHandler onError)
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		foreach (string accountId in accountIds)
		{
			string value;
			if (s_values.TryGetValue(Key(scope, accountId, key), out value))
			{
				values[accountId] = value;
			}
		}
		onSuccess(key, values);
	}

	internal static void Set(Scope scope, string key, string value, MilenorStorage.SetSuccessHandler onSuccess, MilenorStorage.SetErrorHandler onError, MilenorStorage.StorageUploadMode mode)
	{
		s_values[Key(scope, Me, key)] = value;
		onSuccess(key);
	}

	internal static void Set(Scope scope, string key, string value, MilenorStorage.SetSuccessHandler onSuccess, MilenorStorage.SetFailureHandler onFailure, MilenorStorage.SetConflictHandler onConflict, MilenorStorage.StorageUploadMode mode)
	{
		s_values[Key(scope, Me, key)] = value;
		onSuccess(key);
	}
}
