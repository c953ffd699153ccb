// Stands for the Milenor SDK's start-up settings: MilenorConfiguration (the backend, client version, locale and
// channel that MilenorManager starts the SDK with) and MilenorClientCredentials (the client id and secret).
using System;

[Serializable]
public class MilenorConfiguration
{
	public enum ServiceBackend
	{
		Development,
		Staging,
		Production
	}

	public enum ClientDefinition
	{
		DefinitionUniversal,
		DefinitionHD,
		DefinitionSD
	}

	public string clientVersion = "1.0";
	public string locale = "en";
	public string distributionChannel = "googleplay";
	public string buildId = string.Empty;
	public ServiceBackend serviceBackendToUse = ServiceBackend.Production;
	public ClientDefinition definition = ClientDefinition.DefinitionUniversal;
}

[Serializable]
public class MilenorClientCredentials
{
	public string ClientID = string.Empty;
	public string ClientSecret = string.Empty;

	public bool IsEmpty()
	{
		return string.IsNullOrEmpty(ClientID) || string.IsNullOrEmpty(ClientSecret);
	}
}
