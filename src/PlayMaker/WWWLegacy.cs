/*
 * Implements IWWW2 on top of Unity's WWW class. The constructor only collects the URL, payload and
 * headers, and Execute creates the WWW object that every result property reads. Before Execute,
 * the properties return not-started defaults. The callback argument is not stored, so completion
 * has to be observed by polling IsDone.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Net;

public class WWWLegacy : IWWW2 {
	WWW request;
	
	Hashtable headers;
	byte[] payload;
	
	Action<IWWW2> callback;

	
	public WWWLegacy(string url, byte[] payload = null, Hashtable customHeaders = null, IWWW2_HttpMethod httpMethod = IWWW2_HttpMethod.AUTO, string contentType = null) {
		headers = new Hashtable();
		if (payload != null) {
			this.payload = payload;
		}
		// WWW sends a POST whenever post data is present, so GET and DELETE get a one-byte body
		// and rely on the override header added below to name the intended verb.
		if (httpMethod == IWWW2_HttpMethod.GET || httpMethod == IWWW2_HttpMethod.DELETE) {
			this.payload = new byte[1];
		}
		
		Url = url;
		
		Uri resultURI;
		if (!Uri.TryCreate(url,UriKind.Absolute, out resultURI)) {
			throw new FormatException("Invalid URL format");
		}
		
		if (httpMethod == IWWW2_HttpMethod.AUTO) {
			httpMethod = IWWW2_HttpMethod.GET;
			if (payload != null) {
				httpMethod = IWWW2_HttpMethod.POST;
			}
		} else if (httpMethod == IWWW2_HttpMethod.DELETE || httpMethod == IWWW2_HttpMethod.PUT || httpMethod == IWWW2_HttpMethod.UPDATE || httpMethod == IWWW2_HttpMethod.GET) {
			headers.Add("X-HTTP-Method-Override",httpMethod.ToString());
		}
		HTTPMethod = httpMethod.ToString();
		if (customHeaders != null) {
			foreach (DictionaryEntry entry in customHeaders) {
				// Hashtable.Add throws on a duplicate key, so a custom X-HTTP-Method-Override, or
				// a custom Content-Type together with contentType, raises ArgumentException.
				headers.Add(entry.Key.ToString(),entry.Value.ToString());
			}
		}
			
		if (!string.IsNullOrEmpty(contentType)) {
			headers.Add("Content-Type",contentType);	
		}
	}
	
	public WWWLegacy(string url, byte[] payload, IWWW2_HttpMethod httpMethod, string contentType = null) : this(url,payload, null, httpMethod, contentType) {

	}
	
	public string Text {
		get {
			if (request != null) {
				return request.text;
			}
			return null;
		}
	}
	
	public bool IsDone {
		get {
			if (request != null) {
				return request.isDone;
			}
			return false;
		}
	}
	
	public string Error {
		get {
			if (request != null) {
				return request.error;
			}
			return null;
		}
	}
	
	public HttpStatusCode StatusCode {
		get {
			if (request != null && request.responseHeaders != null) {
				if (request.responseHeaders.ContainsKey("STATUS")) {
					// A status such as "HTTP/1.1 404 Not Found" splits on spaces, and token 1
					// parses to 404; a missing or unparsable status gives BadRequest, and no
					// request or headers gives NotFound.
					string status = request.responseHeaders["STATUS"];
					string[] split = status.Split(new char[]{' '});
					try {
						return (HttpStatusCode)int.Parse(split[1]);
					} catch (Exception) {
						return HttpStatusCode.BadRequest;
					}
				} 
				return HttpStatusCode.BadRequest;
			}
			return HttpStatusCode.NotFound;
		}
	}
	
	public int XErrorCode {
		get {
			if (request != null && request.responseHeaders != null) {
				try {
					// The header dictionary's indexer throws on a missing key, so an absent
					// X-Error-Code returns -1.
					return Convert.ToInt32(request.responseHeaders["X-Error-Code"]);
				} catch (Exception) {
					return -1;
				}
			}
			return -1;
		}
	}
	
	public string HTTPMethod {
		get;
		set;
	}
		
	public string Url { 
		get;
		set;
	}
	
	public string ContentType {
		get {
			if (request != null) {
				return request.responseHeaders["Content-Type"];
			}
			return string.Empty;
		}
	}
		
	public void Execute(Action<IWWW2> callback = null) {
		try {
			request = new WWW(Url,payload,headers);
		} catch (Exception e) {
			Debug.LogError("Unable to execute WWW request : "+e.ToString());
		}
	}

	void markDoneAndRaiseCallBack() {
		
	}
}
