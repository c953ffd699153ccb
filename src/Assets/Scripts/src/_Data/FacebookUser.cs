/*
 * Extends the shared user data with plain settable profile details such as names, gender, email,
 * timezone and locale, plus IsPushedToServer and TotalFriends, with no logic of its own.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using JsonFx.Json;
using Pathfinding.Serialization.JsonFx;

public class FacebookUser : FacebookBaseUser
{
    public FacebookUser()
    {
    }
    
    public String FirstName 
	{ 
		get; 
		set; 
	}
    public String LastName
	{ 
		get; 
		set; 
	}
    public String Username
	{ 
		get; 
		set; 
	}
    public String Gender
	{ 
		get; 
		set; 
	}
    public String Email
	{ 
		get; 
		set; 
	}
    public Int32 Timezone
	{ 
		get; 
		set; 
	}
    public String Locale
	{ 
		get; 
		set; 
	}
    public String Location
	{ 
		get; 
		set; 
	}
    public String Link
	{ 
		get; 
		set; 
	}
    public String Devices
	{ 
		get; 
		set; 
	}
    public Boolean IsPushedToServer
	{ 
		get; 
		set; 
	}
    public Int32 TotalFriends
	{ 
		get; 
		set; 
	}
	
	
}
