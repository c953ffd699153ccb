/*
 * Declares the backend contracts. A request handler is initialized with a MonoBehaviour and
 * optional user identifiers and token. It sends a request to a URL and reports the outcome through
 * a BackendCallback, optionally with a body and an HTTP method. IWWW2 is a request wrapper that
 * exposes the response text, errors and status and runs a callback when executed. Local storage
 * loads and saves user data.
 */
using UnityEngine;

public enum ServerMessageType
{
	AskMoreMove,
	SendMoreMove,
	SendPassport,
	SendTicket,
	AskPassport,
	AskTicket,
	UseGold,
	AddTicket,
	BuyBooster,
    Invite
}
public interface IJsonSerializable
{
    string ToJson();
}

public delegate void BackendCallback(BackendResult result);

public interface IBackendHandler
{
    /// <summary>
    /// Only engine is required; the identifiers and token default to null, and timeout defaults to
    /// 20.
    /// </summary>
    void Init(MonoBehaviour engine
        , string userId = null
        , string userItemId = null
        , string accessToken = null
        , float timeout = 20f
    );
    void MakeBackendRequest(string url, BackendCallback callback);
    /// <summary>
    /// The body can be an object that renders itself through ToJson or an already built string,
    /// sent with the chosen method.
    /// </summary>
    void MakeBackendRequest(string url, BackendCallback callback, IJsonSerializable body, IWWW2_HttpMethod httpMethod);
    void MakeBackendRequest(string url, BackendCallback callback, string body, IWWW2_HttpMethod httpMethod);
    string GetUserID();                                       
    string GetUserItemID();
    bool SimulateFailure { get; set; }
}

public enum IWWW2_HttpMethod
{
    GET = 0,
    POST = 1,
    PUT = 2,
    UPDATE = 3,
    DELETE = 4,
    AUTO = 5,
}

public interface IWWW2
{
    string Text { get; }
    bool IsDone { get; }
    string Error { get; }
    int XErrorCode { get; }
    string HTTPMethod { get; }
    string Url { get; }
    string ContentType { get; }
    System.Net.HttpStatusCode StatusCode { get; }
    void Execute(System.Action<IWWW2> callback = null);
}

public interface IUserData
{
    void GenerateDefaultData();
}

public interface ILocalStorage
{
    /// <summary>
    /// The IUserData and new() constraints let an implementation construct a T and call
    /// GenerateDefaultData on it.
    /// </summary>
    T LoadUserData<T>(string filename = "") where T : IUserData, new();
    bool SaveUserData(object dataObject, string filename = "");
}
