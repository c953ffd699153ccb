// Stands for the Milenor SDK's MilenorUser: an account as the identity and friends services describe it
// ({"accountId": ..., "nickname": ...} in their JSON).
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class MilenorUser
{
	public string AccountId { get; internal set; }
	public string NickName { get; internal set; }

	public static List<MilenorUser> CreateUsersFromJson(string usersJson)
	{
		List<MilenorUser> users = new List<MilenorUser>();
		Dictionary<string, object>[] userDictionaries = JsonReader.Deserialize(usersJson) as Dictionary<string, object>[];
		if (userDictionaries != null)
		{
			foreach (Dictionary<string, object> userDictionary in userDictionaries)
			{
				users.Add(CreateFromDictionary(userDictionary));
			}
		}
		return users;
	}

	public static MilenorUser CreateUserFromJson(string userJson)
	{
		return CreateFromDictionary(JsonReader.Deserialize(userJson) as Dictionary<string, object>);
	}

	static MilenorUser CreateFromDictionary(Dictionary<string, object> userDictionary)
	{
		MilenorUser user = new MilenorUser();
		object value;
		if (userDictionary != null && userDictionary.TryGetValue("accountId", out value))
		{
			user.AccountId = value as string;
		}
		if (userDictionary != null && userDictionary.TryGetValue("nickname", out value))
		{
			user.NickName = value as string;
		}
		return user;
	}
}
