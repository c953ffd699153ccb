/*
 * A list of friends with helpers to add by fields and look up by Id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using JsonFx.Json;
using Pathfinding.Serialization.JsonFx;

public class FacebookFriendList : List<FacebookFriend>
{
	public void Add(String id, String name, bool installed, String picUrl) {
		FacebookFriend ff = new FacebookFriend {
			Id = id,
			Name = name,
			Installed = installed,
			PicUrl = picUrl,
		};

		this.Add(ff);
	}

	public FacebookFriend GetFriendById(String facebookId) {
		// Returns null when no friend has that Id.
		return base.Find(m => m.Id.Equals(facebookId));
	}

	public List<FacebookFriend> GetFacebookFriendsList() {
		// Returns this list itself, so changes through the result change it.
		return this;
	}

	public new void Clear() {
		base.Clear();
	}
}
