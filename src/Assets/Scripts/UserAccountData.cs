/*
 * Holds account identifiers and an access token with its expiry; its two IUserData methods do
 * nothing.
 */
using System;
using System.Xml.Serialization;
public class UserAccountData: IUserData
{
    public string FacebookId;
    public string PPLUserIDd;
    public string AccessToken;
    public DateTime AccessTokenExpiredData;


    public void GenerateDefaultData()
    {

    }
    public void HandleVersionUpdates()
    {

    }

}
