// Stand-in for Unity's WWW/WWWForm (real HTTP through System.Net.Http) and legacy networking (headless:
// no peers and no master server; RPCs reach only this process's own objects).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine {

// The request is answered in the constructor (headless frames take no real time, so a run stays the same each time).
public sealed class WWW : IDisposable, IAsyncDone {
	static readonly HttpClient client = new HttpClient();
	readonly CancellationTokenSource cancel = new CancellationTokenSource();
	volatile bool done;
	string err;
	byte[] data = new byte[0];

	public string url { get; private set; }
	public bool isDone { get { return done; } }
	// Null until done and after a 2xx answer; otherwise like "404 Not Found" or the failure's message.
	public string error { get { return done ? err : null; } }
	public byte[] bytes { get { return done ? data : new byte[0]; } }
	public string text { get { return done ? Encoding.UTF8.GetString(data) : string.Empty; } }
	// A new texture of the downloaded PNG each time (2x2 and blank when the data is no PNG).
	public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }

	public WWW(string url) : this(url, null) { }
	public WWW(string url, WWWForm form) { this.url = url; Send(form).Wait(); }

	async System.Threading.Tasks.Task Send(WWWForm form) {
		try {
			HttpRequestMessage req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (form != null) req.Content = form.Content();
			using (HttpResponseMessage res = await client.SendAsync(req, cancel.Token).ConfigureAwait(false)) {
				data = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
			}
		}
		catch (Exception e) { err = e.Message; }
		done = true;
	}
	public void Dispose() { cancel.Cancel(); }
}

// Posted as application/x-www-form-urlencoded, or as multipart/form-data once binary data is added.
public sealed class WWWForm {
	readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
	readonly List<object[]> files = new List<object[]>();
	public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { files.Add(new object[] { fieldName, contents, fileName, mimeType }); }
	internal HttpContent Content() {
		if (files.Count == 0) return new FormUrlEncodedContent(fields);
		MultipartFormDataContent m = new MultipartFormDataContent();
		foreach (KeyValuePair<string, string> f in fields) m.Add(new StringContent(f.Value ?? string.Empty), f.Key);
		foreach (object[] f in files) {
			ByteArrayContent c = new ByteArrayContent((byte[])f[1]);
			c.Headers.ContentType = new MediaTypeHeaderValue((string)f[3] ?? "application/octet-stream");
			m.Add(c, (string)f[0], (string)f[2] ?? "file.dat");
		}
		return m;
	}
}

public enum NetworkConnectionError { EmptyConnectTarget = -4, IncorrectParameters = -3, CreateSocketOrThreadFailure = -2, NoError = 0, ConnectionFailed = 15 }
public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2 }
public enum RPCMode { Others = 1, All = 2 }

[AttributeUsage(AttributeTargets.Method)]
public sealed class RPC : Attribute { }

public struct NetworkPlayer {
	internal int index;
	public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
	public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
	public override bool Equals(object o) { return o is NetworkPlayer && this == (NetworkPlayer)o; }
	public override int GetHashCode() { return index; }
	public override string ToString() { return index.ToString(); }
}

public sealed class HostData {
	public bool useNat;
	public string gameType, gameName, comment, guid;
	public string[] ip;
	public int port;
}

// The peer-to-peer layer this stand-in lacks can neither host nor join, so it stays disconnected.
public class Network {
	public static NetworkPlayer player { get { return new NetworkPlayer(); } }
	public static NetworkPeerType peerType { get { return NetworkPeerType.Disconnected; } }
	public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
	public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
	public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) {
		return listenPort < 0 || listenPort > 65535 ? NetworkConnectionError.IncorrectParameters : NetworkConnectionError.CreateSocketOrThreadFailure;
	}
	// Never connected, so there is nothing to close.
	public static void Disconnect() { }
	public static NetworkConnectionError Connect(HostData hostData) {
		return hostData.ip == null || hostData.ip.Length == 0 || string.IsNullOrEmpty(hostData.ip[0]) ? NetworkConnectionError.EmptyConnectTarget : NetworkConnectionError.ConnectionFailed;
	}
	// Whether a network interface of this machine has a public (not private or loopback) IPv4 address.
	public static bool HavePublicAddress() {
		try {
			foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
				foreach (UnicastIPAddressInformation u in n.GetIPProperties().UnicastAddresses) {
					if (u.Address.AddressFamily != AddressFamily.InterNetwork) continue;
					byte[] b = u.Address.GetAddressBytes();
					if (!(b[0] == 10 || b[0] == 127 || (b[0] == 172 && b[1] >= 16 && b[1] < 32) || (b[0] == 192 && b[1] == 168) || (b[0] == 169 && b[1] == 254))) return true;
				}
		}
		catch (NetworkInformationException) { }
		return false;
	}
}

// No master server answers here, so every host list is empty.
public sealed class MasterServer {
	public static void RequestHostList(string gameTypeName) { }
	public static HostData[] PollHostList() { return new HostData[0]; }
	public static void ClearHostList() { }
}

// All views belong to this only player. An RPC to All, the server or this player runs at once on this
// object's scripts ([RPC] methods of that name).
public class NetworkView : Behaviour {
	public NetworkPlayer owner { get { return Network.player; } }

	public void RPC(string name, RPCMode mode, params object[] args) { if (mode != RPCMode.Others) Call(name, args); }
	public void RPC(string name, NetworkPlayer target, params object[] args) { if (target == Network.player) Call(name, args); }

	void Call(string name, object[] args) {
		bool any = false;
		foreach (MonoBehaviour c in gameObject.components.FindAll(x => x is MonoBehaviour))
			foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (m.Name != name || !m.IsDefined(typeof(RPC), true) || m.GetParameters().Length != args.Length) continue;
				any = true;
				try { IEnumerator e = m.Invoke(c, args) as IEnumerator; if (e != null) c.StartCoroutine(e); }
				catch (TargetInvocationException x) { EngineHost.LogException(x.InnerException); }
			}
		if (!any) Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + gameObject.name + "'");
	}
}
}
