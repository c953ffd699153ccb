/*
 * Wraps an HttpWebRequest so a caller can send it asynchronously and be notified when it finishes.
 * The constructors build and configure the request. Execute starts an abort timer, then either
 * writes the payload first or asks straight for the response. The two async callbacks fill Text,
 * StatusCode, Error and XErrorCode, and their completion paths end in markDoneAndRaiseCallBack.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading;

public class WWW2 : IWWW2 {
	HttpWebRequest request;
	byte[] payload;
	Action<IWWW2> callback;
	Timer timer;

	/// <summary>
	/// Delegates with no payload, so the method resolves to GET. The timeout set here is also the
	/// delay of the abort timer in Execute.
	/// </summary>
	public WWW2(string url, int timeout) : this(url, null, null, IWWW2_HttpMethod.AUTO, null) {
		if (request != null ) request.Timeout = timeout;
	}
	
	public WWW2(string url, byte[] payload = null, Hashtable customHeaders = null, IWWW2_HttpMethod httpMethod = IWWW2_HttpMethod.AUTO, string contentType = null) {
				
		Uri resultURI;
		if (!Uri.TryCreate(url,UriKind.Absolute, out resultURI)) {
			throw new FormatException("Invalid URL format");
		}
		
		// AUTO becomes GET, or POST when a payload is given; an explicit method is kept whether or
		// not there is a payload.
		if (httpMethod == IWWW2_HttpMethod.AUTO) {
			httpMethod = IWWW2_HttpMethod.GET;
			if (payload != null) {
				httpMethod = IWWW2_HttpMethod.POST;
			}
		}
		
		request = (HttpWebRequest)WebRequest.Create(resultURI);
		// Turns off Expect: 100-continue so a body is sent without waiting for the server's
		// interim reply.
		request.ServicePoint.Expect100Continue = false;
		
		request.Method = httpMethod.ToString();
		request.ContentType = contentType;
		
		if (customHeaders != null) {
			foreach (DictionaryEntry entry in customHeaders) {
				request.Headers.Add(entry.Key.ToString(),entry.Value.ToString());
			}
		}
		
		// ContentLength is set only when there is a payload. Execute tests ContentLength > 0, so
		// an empty array (length 0) skips the request stream and goes straight to the response.
		if (payload != null) {
			request.ContentLength = payload.Length;
		}
		
		this.payload = payload;
		
		IsDone = false;
		Text = string.Empty;
	}
	
	public WWW2(string url, byte[] payload, IWWW2_HttpMethod httpMethod, string contentType = null) : this(url,payload, null, httpMethod, contentType) {
	
	}
	
	
	public string Text { get; private set; }
	public bool IsDone { get; private set; }
	public string Error { get; private set; }
	public HttpStatusCode StatusCode { get; private set; }
	public int XErrorCode { get; private set; }
	
	public string HTTPMethod {
		get {
			if (request != null) {
				return request.Method;
			}
			return string.Empty;
		}
	}
		
	public string Url { 
		get {
			if (request != null) {
				return request.RequestUri.AbsoluteUri;
			}
			return string.Empty;
		}
	}
	
	public string ContentType {
		get {
			if (request != null) {
				return request.ContentType;
			}
			return string.Empty;
		}
	}
	
	public virtual void Execute(Action<IWWW2> callback = null) {
		this.callback = callback;
		// A one-shot timer (period Timeout.Infinite) fires once after request.Timeout
		// milliseconds. If the request is not done by then, it aborts it, and the pending async
		// call then fails with a WebException.
		timer = new Timer(state => { if (!IsDone) request.Abort(); }, null, request.Timeout, Timeout.Infinite);
		try {

            if (request.ContentLength > 0)
            {
                request.BeginGetRequestStream(GetRequestStreamCallback, request);
            }
            else
            {
                request.BeginGetResponse(GetResponseCallback, request);
            }
		} catch (Exception e) {
            Debug.LogError("Execute");
			
			Error = e.ToString();
			markDoneAndRaiseCallBack();
		}
	}
	
	void GetRequestStreamCallback(IAsyncResult asynchronousResult) {
		try {
			HttpWebRequest webRequest = (HttpWebRequest)asynchronousResult.AsyncState;
			
			// The body is written and the stream closed before BeginGetResponse, because the
			// response can only be requested once the body is complete.
			Stream stream = webRequest.EndGetRequestStream(asynchronousResult);
			
			stream.Write(payload,0,payload.Length);
			stream.Close();
			
			webRequest.BeginGetResponse(GetResponseCallback, webRequest);
		} catch (WebException e) {
            Debug.LogError("GetRequestStreamCallback");
			Error = e.Message; 
			// A response is attached for HTTP error statuses. Its X-Error-Code header, if present,
			// is parsed as an integer.
			if (e.Response != null) {
				HttpWebResponse response = e.Response as HttpWebResponse;
				StatusCode = response.StatusCode;
				string xerror = response.Headers["X-Error-Code"];
				if (xerror != null) {
					XErrorCode = int.Parse(xerror);
				}
			}
			markDoneAndRaiseCallBack();	
		}
	}
	
	void GetResponseCallback(IAsyncResult asynchronousResult) 
	{
		HttpWebResponse response = null;
		Stream dataStream = null;
		StreamReader reader = null;
		try {
			HttpWebRequest webRequest = (HttpWebRequest)asynchronousResult.AsyncState;
			
			// EndGetResponse throws a WebException for error statuses, so those go to the catch
			// below, which still reads the error body into Text.
			response = (HttpWebResponse)webRequest.EndGetResponse(asynchronousResult);
			
			// Get the stream containing content returned by the server. 
		   dataStream = response.GetResponseStream ();
		  // Open the stream using a StreamReader for easy access. 
		   reader = new StreamReader (dataStream);
		  // Read the content.
		   string responseFromServer = reader.ReadToEnd ();
		   
		   StatusCode = response.StatusCode;
		   Text = responseFromServer;
		   								
		} catch (WebException e) {
			Debug.LogError("GetResponseCallback "+e.ToString());
			Error = e.Message;
			if (e.Response != null) {
				HttpWebResponse response2 = e.Response as HttpWebResponse;
				StatusCode = response2.StatusCode;
				string xerror = response2.Headers["X-Error-Code"];
				if (xerror != null) {
					XErrorCode = int.Parse(xerror);
				}			
				// Get the stream containing content returned by the server. 
			   reader = new StreamReader (response2.GetResponseStream ());
			  // Read the content.
			   string responseFromServer = reader.ReadToEnd ();
			   Text = responseFromServer;
			}		
		} finally {
		   // Cleanup the streams and the response.
		   if (dataStream != null) dataStream.Close();
		   if (reader != null) reader.Close();
		   if (response != null) response.Close();			
			// Runs after the cleanup on both the success path and the WebException path.
			markDoneAndRaiseCallBack();
		}
	}
	
	/// <summary>
	/// IsDone is set before the callback runs, so the callback sees the finished state.
	/// </summary>
	void markDoneAndRaiseCallBack() {
		IsDone = true;
		if (callback != null) callback(this);
	}
}
