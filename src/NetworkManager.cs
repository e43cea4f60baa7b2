/*
 * Runs the game's HTTP API calls one at a time and owns the chat and battle connections, which it
 * pumps each frame along with a periodic keepalive. Call and its variants add session credentials,
 * pack per-call options into a Request and queue it. The head of wwwQueue is the request in flight
 * and stays there until NextRequest dequeues it, so a retry simply resends the head. Request.Do
 * encodes and posts the call and starts ApiCaller (and CheckTimeOut when asked), which decodes the
 * reply, runs callbacks and then either advances the queue or goes through RetryRequest. The idle
 * flag, state and server sequence number are shared by these steps, and DisposeConnection resets
 * them together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Protocol;
using UnityEngine;

public partial class NetworkManager : MonoBehaviour
{
	/// <summary>
	/// XOR key for Encrypt, turned into UTF-8 bytes on each call and repeated cyclically over the
	/// packet.
	/// </summary>
	static public string keyString = "YOUR_PACKET_KEY";
	/// <summary>
	/// Seconds of real time with no request sent before Update fires a keepalive; Request.Do resets
	/// the timer on every send.
	/// </summary>
	static public int sendKeepAlivePeriod = 600;
	/// <summary>
	/// While false, Update skips all pumping and CallRpc refuses every call and offers a return to
	/// the title screen instead.
	/// </summary>
	static public bool enable = true;

	private ChatNetworkInterface _chatInterface;
	private BattleNetworkInterface _battleInterface;

	static public bool isReviewServer = false;

	public delegate void NetworkCall(Action<Hashtable> callback, string funcname, params object[] args);
	public delegate void NetworkCallback(params object[] args);

	/// <summary>
	/// Finds a scene instance or builds a persistent GameObject for one. Awake normally runs inside
	/// AddComponent and sets serverProperty first, so the null check keeps the chat and battle
	/// servers from being set up twice.
	/// </summary>
	public static NetworkManager Instance
	{
		get
		{
									if (instance == null)
									{
										instance = FindObjectOfType(typeof(NetworkManager)) as NetworkManager;
					
										if (instance == null)
										{
											GameObject container = new GameObject("[Manager] Network");
											DontDestroyOnLoad(container);
											instance = container.AddComponent<NetworkManager>();
										}
					
										Application.runInBackground = true;
					
										instance.SendKeepAliveTime = Time.realtimeSinceStartup;
										if (instance.serverProperty == null)
										{
											instance.serverProperty = new ServerProperty();
											instance.StartSendRequestTime = 0;
					
											instance.InitChatServer();
					
											instance.InitBattleServer();
										}
									}
					
									return instance;
		}
	}

	/// <summary>
	/// Reads the static field directly rather than Instance, so Instance must have been touched, or
	/// Awake run, before this returns anything.
	/// </summary>
	public static ChatNetworkInterface ChatInterface
	{
		get
		{
			return instance._chatInterface;
		}
	}

	public ChatServer ChatServer
	{
		get;
		private set;
	}

	public static BattleNetworkInterface BattleInterface
	{
		get
		{
			return instance._battleInterface;
		}
	}

	public static void Disable()
	{
		enable = false;
	}

	public static void Enable()
	{
		enable = true;
	}

	public static bool IsEnable()
	{
		return enable;
	}

	public BattleServer BattleServer
	{
		get;
		private set;
	}

					private static NetworkManager instance;
	
					private ServerProperty serverProperty;
	
					private StateType state;
				
					#region uGUI
	
					public float StartSendRequestTime
					{
				get;
				set;
					}
	
					public float SendKeepAliveTime
					{
				get;
				set;
					}
	
					public StateType GetState()
					{
						return state;
					}
	
					public void ChangeState(StateType state)
					{
						this.state = state;
					}
	
					#endregion
	
					public ServerProperty ServerProperty {
						get {
							return serverProperty;
						}
						set {
							serverProperty = value;
						}
					}
	
					/// <summary>
					/// Keeps the first instance as the singleton across scene loads and destroys
					/// any later duplicate GameObject, so only one set of servers and one request
					/// queue ever exist.
					/// </summary>
					void Awake ()
					{
						if (instance == null) {
							instance = this;
			
							DontDestroyOnLoad (this.gameObject);
			
							Debug.Log ("NetworkManager::Awake()");
							serverProperty = new ServerProperty ();
							StartSendRequestTime = 0;
			
							InitChatServer();
				
							InitBattleServer();
						} else if (instance != this) {
							Destroy (this.gameObject);
						}
					}
	
					/// <summary>
					/// Each frame while enabled, lets the chat and battle interfaces do their work,
					/// then checks whether a keepalive is due.
					/// </summary>
					void Update ()
					{
						if (IsEnable() == false)
							return;
			
						_chatInterface.Update();
						_battleInterface.Update();
			
						SendKeepAlive ();
					}
	
					/// <summary>
					/// Sends only when a session key exists. It uses CallNoRetry, so a keepalive
					/// shows no progress UI and a failure just moves the queue on. With force it
					/// goes out regardless of the 600-second timer.
					/// </summary>
					public void SendKeepAlive(bool force = false)
					{
						if( Time.realtimeSinceStartup - SendKeepAliveTime >= sendKeepAlivePeriod ||
							force )
						{
							if( serverProperty.HaveSessionKey == false)
								return;
							
							SendKeepAliveTime = Time.realtimeSinceStartup;
							CallNoRetry(null, "UserService.keepalive");
						}    
					}
	
					/// <summary>
					/// Only the chat server is shut down on quit; the battle server is left as it
					/// is.
					/// </summary>
					void OnApplicationQuit ()
					{
						if (this.ChatServer != null)
						{
							this.ChatServer.Shutdown();
							this.ChatServer = null;
						}
					}
	
					/// <summary>
					/// Creates the chat server, hooks header parsing onto its send and receive
					/// events, then creates and starts the chat interface that Update pumps.
					/// </summary>
					private void InitChatServer()
					{
						instance.ChatServer = new ChatServer();
			
						instance.ChatServer.Sender.OnSendPacket += delegate(byte[] bytes)
						{
							int length;
							int _command;
							int flag;
							uint seq;
							PacketAnalysis.GetHeader(bytes, out length, out _command, out flag, out seq);
				
							Packet command = (Packet)_command;
						};
			
						instance.ChatServer.OnRecvPacket += delegate(byte[] bytes)
						{
							int length;
							int _command;
							int flag;
							uint seq;
							PacketAnalysis.GetHeader(bytes, out length, out _command, out flag, out seq);
				
							Packet command = (Packet)_command;
						};
			
						_chatInterface = new ChatNetworkInterface();
			
						_chatInterface.Start();
					}
	
					private void InitBattleServer()
					{
						instance.BattleServer = new BattleServer();
			
						instance.BattleServer.Sender.OnSendPacket += delegate(byte[] bytes)
						{
							int length;
							int _command;
							int flag;
							uint seq;
							PacketAnalysis.GetHeader(bytes, out length, out _command, out flag, out seq);
				
							Packet command = (Packet)_command;
						};
			
						instance.BattleServer.OnRecvPacket += delegate(byte[] bytes)
						{
							int length;
							int _command;
							int flag;
							uint seq;
							PacketAnalysis.GetHeader(bytes, out length, out _command, out flag, out seq);
				
							Packet command = (Packet)_command;
						};
			
						_battleInterface = new BattleNetworkInterface();
			
						_battleInterface.Start();
					}
	
					private void OnChatDelayDisconnected()
					{
						_chatInterface.OnChatDelayDisconnected();
					}
	
					private void OnBattleDelayDisconnected()
					{
						_battleInterface.OnBattleDelayDisconnected();
					}
	
					/// <summary>
					/// Shows the loading indicator, then queues with every option on: sequence,
					/// timeout check, hide the indicator on reply, retry on failure.
					/// </summary>
					public void Call(Action<Hashtable> successCallback, string funcname, params object[] args)
					{
						if (Root.Instance.CommonUIManager != null)
						{
							Root.Instance.CommonUIManager.ShowServerLoding();
						}
			
						CallRpc(new Action<Hashtable>[]{successCallback, null}, funcname, new object[]{true, true, true, true}, args);
					}
	
					public void Call(Action<Hashtable> successCallback, Action<Hashtable> errorCallback, string funcname, params object[] args)
					{
						if (Root.Instance.CommonUIManager != null)
						{
							Root.Instance.CommonUIManager.ShowServerLoding();
						}
			
						CallRpc(new Action<Hashtable>[]{successCallback, errorCallback}, funcname, new object[]{true, true, true, true}, args);
					}
	
					/// <summary>
					/// Same as Call, but the reply does not hide the indicator, because none was
					/// shown.
					/// </summary>
					public void CallWithoutProgressUI(Action<Hashtable> successCallback, string funcname, params object[] args)
					{
						CallRpc(new Action<Hashtable>[]{successCallback, null}, funcname, new object[]{true, true, false, true}, args);
					}
	
					/// <summary>
					/// Options are no sequence, timeout check, no indicator, no retry. Without a
					/// session, CallRpc forces no sequence anyway.
					/// </summary>
					public void CallNoRetry(Action<Hashtable> successCallback, string funcname, params object[] args)
					{
						CallRpc(new Action<Hashtable>[]{successCallback, null}, funcname, new object[]{false, true, false, false}, args);
					}
	
					private void OnMessageBoxCallback_NeedToGoTitle(int buttonIndex, string data)
					{
						Instance.ReturnToIntro();
					}
	
					/// <summary>
					/// The options array is read by RegisterRequest as haveSequence, checkTimeOut,
					/// hideProgressUI, retry. With a session, and unless funcName contains
					/// "GlobalService", three values are put before args: for args (5) the request
					/// carries (accountKey, sessionKey, 0, 5). The 0 marks the sequence slot that
					/// Request.Do fills in. Without a session, options[0] is cleared because there
					/// is no slot.
					/// </summary>
					private void CallRpc(Action<Hashtable>[] callback, string funcName, object[] options, params object[] args)
					{
						if (IsEnable() == false) {
							if (Root.Instance.CommonUIManager != null) {
								Root.Instance.CommonUIManager.HideServerLoading ();
							}
				
							if (MessageBoxHelper.IsShowMessageBox () == false)
								MessageBoxHelper.ShowMessageBoxKey_OneButton ("ALERT", "ERROR_SESSION_INVALID", "GO_TITLE", new MessageBox.buttonDelegate (OnMessageBoxCallback_NeedToGoTitle), string.Empty);
				
							return;
						}
			
						bool bGlobalService = funcName.IndexOf ("GlobalService") >= 0;
						if (serverProperty.HaveSessionKey && !bGlobalService)
						{
							object[] newargs = new object[args.Length + 3];
							newargs[0] = serverProperty.AccountKey;
							newargs[1] = serverProperty.SessionKey;
							newargs[2] = 0;
							Array.Copy(args, 0, newargs, 3, args.Length);
				
							RegisterRequest(serverProperty.ApiServerUrl, funcName, newargs, callback, options);
						}
						else
						{
							options[0] = false;
							RegisterRequest(serverProperty.ApiServerUrl, funcName, args, callback, options);
						}
					}
	
					/// <summary>
					/// Builds one extra call that rides along with the next request. With one
					/// payload already pending, AddPayload("X", a, b) adds
					/// "xs_payload2=X&amp;xs_payload2_param1=a&amp;xs_payload2_param2=b". A null
					/// argument throws with its index, and nothing is added.
					/// </summary>
					public void AddPayload(string funcName, params object[] args)
					{
						StringBuilder sb = new StringBuilder(string.Format("xs_payload{0}={1}", (listPayload.Count + 1), funcName));
						for (int index = 0; index < args.Length; index++) {
							if (args[index] == null)
								throw new System.NullReferenceException(string.Format("NetworkManager::AddPayload() argument({0}) is null.", index));
				
							sb.Append(string.Format("&xs_payload{0}_param{1}={2}", (listPayload.Count + 1), (index + 1) , WWW.EscapeURL(args[index].ToString())));
						}
			
						listPayload.Add(sb.ToString());
					}
	
					/// <summary>
					/// Drops every queued request without calling its callbacks, resets the session
					/// data through Init and returns to IDLE, so the next RegisterRequest sends at
					/// once.
					/// </summary>
					public void DisposeConnection()
					{
						idle = true;
						serverProperty.Init();
						wwwQueue.Clear();
			
						state = StateType.IDLE;
					}
	
					/// <summary>
					/// Counts loop passes of about one second each while the request is neither
					/// done nor failed. After timeOut (20) passes it stops every coroutine started
					/// under the name "ApiCaller", hides the indicator and opens the manual retry
					/// dialog.
					/// </summary>
					private IEnumerator CheckTimeOut(WWW www)
					{
						float time = 0;
						while (www.isDone == false && string.IsNullOrEmpty(www.error) && time < timeOut)
						{
							Debug.Log("CheckTimeOut : " + time);
							time++;
							yield return new WaitForSeconds(1);
						}
			
						if (www.isDone == false && string.IsNullOrEmpty(www.error) && time >= timeOut)
						{
							Debug.Log("CheckTimeOut timeOut");
							Instance.StopCoroutine("ApiCaller");
				
							if (Root.Instance.CommonUIManager != null)
							{
								Root.Instance.CommonUIManager.HideServerLoading();
							}
				
							RetryRequest(false);
						}
					}
	
					/// <summary>
					/// Joins all pending payloads onto this request, each with a leading "&amp;",
					/// and clears the list so the next request gets none. The request is always
					/// enqueued; it is sent at once only if nothing is in flight, otherwise it
					/// waits for NextRequest.
					/// </summary>
					private void RegisterRequest(string serverUrl, string funcName, object[] args, Action<Hashtable>[] callback, object[] options)
					{
						ChangeState(StateType.REQUEST);
			
						Request request = new Request();
						request.url = serverUrl;
						request.funcName = funcName;
						request.args = args;
						request.callback = callback;
						request.haveSequence = (bool)options[0];
						request.checkTimeOut = (bool)options[1];
						request.hideProgressUI = (bool)options[2];
						request.retry = (bool)options[3];
			
						request.payload = string.Empty;
						listPayload.ForEach(payload => request.payload += "&" + payload);
						listPayload.Clear();
			
						if (idle)
						{
							wwwQueue.Enqueue(request);
							SendRequest(request);
						}
						else
						{
							wwwQueue.Enqueue(request);
						}
					}
	
					/// <summary>
					/// Queue.Peek throws on an empty queue, so check IsEmptyRequest first.
					/// </summary>
					public IRequest GetCurrentRequest()
					{
						return wwwQueue.Peek() as IRequest;
					}
	
					public bool IsEmptyRequest()
					{
						return wwwQueue.Count == 0;
					}
	
					/// <summary>
					/// With no argument it resends the queue head, which is how retries work; with
					/// an empty queue it marks the manager idle. Either way idle is cleared before
					/// Do so that new calls queue up behind it.
					/// </summary>
					public void SendRequest(IRequest request = null)
					{
						if (request != null)
						{
							idle = false;
							
							request.Do();
						}
						else
						{
							if (wwwQueue.Count > 0)
							{
								idle = false;
								IRequest current = wwwQueue.Peek() as IRequest;
								current.Do();
							}
							else
							{
								idle = true;
								ChangeState(StateType.IDLE);
							}
						}
					}
	
					/// <summary>
					/// Removes the finished head request; with an empty queue this does nothing.
					/// </summary>
					private void DequeRequest()
					{
						if (wwwQueue.Count > 0)
						{
							IRequest request = wwwQueue.Dequeue() as IRequest;
						}
					}
	
					/// <summary>
					/// Called once a reply is handled or given up on: drops the head and starts the
					/// next queued request, or goes idle.
					/// </summary>
					private void NextRequest()
					{
						DequeRequest();
						ChangeState(StateType.REQUEST);
						SendRequest();
					}
	
					/// <summary>
					/// Button 0 resends the head request, if one remains, with the indicator shown.
					/// Any other button throws away the queue and returns to the intro scene.
					/// </summary>
					public static void OnMessageBoxCallback_RetryRequest(int buttonIndex, string data)
					{
						if (buttonIndex == 0)
						{
							if (!Instance.IsEmptyRequest())
							{
								if (Root.Instance.CommonUIManager != null)
								{
									Root.Instance.CommonUIManager.ShowServerLoding();
								}
								Instance.SendRequest();
							}
						}
						else
						{
							Instance.DisposeConnection();
							SceneManager.Instance.ReturnToIntro();
						}
					}
	
					/// <summary>
					/// Clears the navigated dungeon ID. On Android and iPhone it also puts the SDK
					/// auth state back to Loading and clears authComplete, unless it is already
					/// Loading. It then drops the connection and loads the intro.
					/// </summary>
					public void ReturnToIntro()
					{
						if (UIMaterialNavigate.navigatedDungeonID != 0)
						{
							UIMaterialNavigate.navigatedDungeonID = 0;
						}
			
						if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
						{
							if( FenvirioSDKManager.authInitState != FenvirioSDKManager.eAuthInitState.Loading)
							{
								FenvirioSDKManager.authInitState = FenvirioSDKManager.eAuthInitState.Loading;
								FenvirioSDKManager.authComplete = false;
							}
						}
			
						DisposeConnection();
						SceneManager.Instance.ReturnToIntro();
					}
	
					/// <summary>
					/// An auto retry resends the head at once until autoRetryCount passes
					/// autoRetryMaxCount, then falls through to the manual dialog. With max 1, the
					/// first fast failure resends silently and the second one asks the user. A
					/// manual retry resets the count.
					/// </summary>
					public void RetryRequest(bool auto = false)
					{
						Debug.Log(string.Format("RetryRequest : auto({0}) autoRetryCount({1})", auto, autoRetryCount));
			
						if (auto)
						{
							ChangeState(StateType.AUTO_RETRY_REQUEST);
			
							autoRetryCount++;
							if (autoRetryCount > autoRetryMaxCount)
							{
								RetryRequest();
							}
							else
							{
								SendRequest();
							}
						}
						else
						{
							ChangeState(StateType.MANUAL_RETRY_REQUEST);
							autoRetryCount = 0;
			
							if (Root.Instance.CommonUIManager != null)
							{
								Root.Instance.CommonUIManager.HideServerLoading();
							}
			
							MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "MSG_RETRY", "RETRY", "GO_TITLE", OnMessageBoxCallback_RetryRequest, string.Empty);
						}
					}

					/// <summary>
					/// The listener removes itself, so each dialog is handled once. Data 1 resends
					/// the head request; anything else drops the connection and goes to the intro.
					/// </summary>
					private void OnDialogClose(UnionAssets.FLE.CEvent e)
					{
						e.dispatcher.removeEventListener("complete", OnDialogClose);
			
						if ((int)e.data == 1)
						{
							// retry
							if (wwwQueue.Count > 0)
							{
								if (Root.Instance.CommonUIManager != null)
								{
									Root.Instance.CommonUIManager.ShowServerLoding();
								}
								SendRequest();
							}
						}
						else
						{
							DisposeConnection();
							SceneManager.Instance.ReturnToIntro();
						}
					}
	
					private void StartRetry(bool bfalg)
					{
						SendRequest();
					}
	
					/// <summary>
					/// XORs each byte with the key, wrapping the key index. With a 3-byte key and a
					/// 5-byte packet, key bytes 0,1,2,0,1 are used. Output length always matches
					/// input.
					/// </summary>
					public byte[] Encrypt(byte[] packet)
					{
						byte[] key = System.Text.Encoding.UTF8.GetBytes(keyString);
			
						byte[] encoded = new byte[packet.Length];
			
						int keyLoopIndex = 0;
						int encodedIndex = 0;
						foreach(byte b in packet)
						{
							if( key.Length == keyLoopIndex)
								keyLoopIndex = 0;
				
							encoded[encodedIndex++] = (byte)(b ^ key[keyLoopIndex++]);
						}
			
						return encoded;
					}
	
					/// <summary>
					/// Applying the same XOR twice gives back the input, so Encrypt doubles as the
					/// inverse before the UTF-8 decode.
					/// </summary>
					public string Decrypt(byte[] packet)
					{
						return Encoding.UTF8.GetString(Encrypt(packet));
					} 
	
					// テキストを送る為にパケット形式にする
					public byte[] EncodePacket(string name, object[] args, string payload)
					{
						// Builds "api=name&param1=...&param2=...", appends the payload string,
						// which already starts with "&", and a random value, all URL-escaped. Each
						// argument must be non-null because ToString is called on it.
						StringBuilder packetBuilder = new StringBuilder(string.Format("api={0}", name));
						int index = 0;
						foreach(var arg in args)
						{
							packetBuilder.Append(string.Format("&param{0}={1}", ++index, WWW.EscapeURL(arg.ToString())));
						}
			
						if (payload != null)
							packetBuilder.Append(payload);
			
						packetBuilder.Append(string.Format("&random={0}", UnityEngine.Random.Range(0, 10000000)));
			
						string packetString = packetBuilder.ToString();
						Debug.LogWarning("packetString : api=" + name);
			
						// When the build encrypts, the whole query becomes one "encode=" field
						// holding the escaped Base64 of the XOR'd UTF-8 bytes. Otherwise
						// "encrypt=0&" is put in front so the plain form can be told apart.
						if(Root.Instance.buildSettings.encrypt)
							packetString = string.Format("encode={0}", WWW.EscapeURL(Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(packetString)))));
						else
							packetString = "encrypt=0&" + packetString;
			
						Debug.Log("packetString Encrypt : length " + packetString.Length);
			
						return Encoding.UTF8.GetBytes(packetString);
					}
	
					// テキストを解除する為にパケット形式から抜く
					public Hashtable DecodePacket(byte[] packet)
					{
						string data = string.Empty;
						try{
							int startPos = 0;
							int endPos = 0;
				
							string encode = "none";
				
							data = Encoding.UTF8.GetString(packet);
				
							// "{encode=" is 8 characters, so the ciphertext runs from startPos+8
							// up to, but not including, the last '}' byte in the packet.
							startPos = data.IndexOf("{encode=", 0);
							int len = data.Length;
							if(startPos != -1)
							{
								endPos = Array.LastIndexOf(packet, (byte)'}', packet.Length - 1); 
								if( endPos == -1 )
								{
									 return null;
								}
								
								data = Decrypt(packet.Skip(startPos + 8).Take(endPos - startPos - 8).ToArray());
								encode = "xscrypt";
							}
				
							// "{gz=" is 4 characters. The bytes between it and the last '}' go
							// through ZipLib.UnZip and are read as UTF-8.
							startPos = data.IndexOf("{gz=", 0);
							if (startPos != -1) 
							{
								endPos = Array.LastIndexOf(packet, (byte)'}', packet.Length - 1); 
								if( endPos == -1 )
								{
									return null;
								}
					
								data = System.Text.Encoding.UTF8.GetString(ZipLib.UnZip(packet.Skip(startPos + 4).Take(endPos - startPos - 4).ToArray()));
							
								encode = "gz";
							}
				
							Debug.LogWarning(string.Format("Recv data : encode({0}) len({1}) data({2})", encode, len, data));
				
							// Anything before the first {" is cut off, and so is anything after
							// the last }, leaving only the JSON object for MiniJSON.
							startPos = data.IndexOf("{\"", 0);
							if (startPos == -1)
							{
								Debug.LogError("startPos == -1 : " + data + " : " + data.Length + " : " + startPos);
								return null;
							}
							
							if(startPos > 0)
							{
								endPos = data.LastIndexOf("}", data.Length);
								if (endPos == -1 || (endPos - startPos) <= 0)
								{
									Debug.LogError("endPos == -1 : " + data + " : " + data.Length + " : " + startPos + " : " + endPos);
									return null;
								}
								
								data = data.Substring(startPos, endPos - startPos + 1);
							}
							
							return MiniJSON.jsonDecode(data) as Hashtable;
						}
						catch(Exception ex)
						{
							Debug.Log("NetworkManager::DecodePacket() exception : " + ex.ToString()
								+ " , data : " + data);
						}
			
						return null;
					}
	
					/// <summary>
					/// objs holds the WWW, the callback pair {success, error}, the hideProgressUI
					/// flag and the retry flag, in the order Request.Do packs them.
					/// </summary>
					private IEnumerator ApiCaller(object[] objs)
					{
						WWW www = objs[0] as WWW;
						Action<Hashtable> successCallback = (objs[1] as Action<Hashtable>[])[0];
						Action<Hashtable> errorCallback = (objs[1] as Action<Hashtable>[])[1];
			
			
						yield return www;
			
						bool retry = (bool)objs[3];
			
						if(www != null && www.isDone)
						{
				Hashtable result = DecodePacket(www.bytes);
				
				if((bool)objs[2] && Root.Instance.CommonUIManager != null)
					Root.Instance.CommonUIManager.HideServerLoading();
				
				if (state == StateType.MANUAL_RETRY_REQUEST && Root.Instance.CommonUIManager != null)
					MessageBoxHelper.HideMessageBox();
				
				// An undecodable reply is retried through the manual dialog when retry is set;
				// otherwise the request is dropped and the queue moves on.
				if (result == null)
				{
					string data = Encoding.UTF8.GetString(www.bytes);
					
					Debug.LogError("[ERROR] Recv data is null: " + data);
					
					if (retry)
					{
						RetryRequest();
					}
					else
					{
						NextRequest();
					}
				}
				else
				{
					autoRetryCount = 0;
					retry = false;
					
					try
					{
						// An errorCode reply goes to the error callback first. ErrorHandler.handle
						// then decides, through its return value, whether the request stays at the
						// head for a retry instead of being dequeued.
						if (result.Contains("errorCode"))
						{
							if (errorCallback != null)
							{
								errorCallback(result);
							}
							
							retry = ErrorHandler.handle((int)(long)result["errorCode"], (string)result["errorMessage"], result);
						}
						else
						{
							if (successCallback != null)
							{
								IDictionary dic = result;
								foreach(string key in dic.Keys)
								{
									Debug.Log(string.Format("[Recv] {0} = {1}", key, dic[key]));
								}
								
								// A reply older than the client's counter ends the coroutine here,
								// without the callback or NextRequest. A reply with sequence 7
								// while the counter is 7 is accepted and moves the counter to 8,
								// so a second reply carrying 7 is dropped.
								int sequence = 0;
								if (result.Contains("sequence"))
								{
									sequence = (int)(long)result["sequence"];
									
									if (sequence < this.ServerProperty.Sequence)
									{
										Debug.LogError(string.Format("[Recv] Already handled packet({0}) sequence(r:{1},c:{2})", successCallback.ToString(), sequence, this.ServerProperty.Sequence));
										yield break;
									}
								}
								
								if (result.Contains("sequence"))
									this.ServerProperty.Sequence = sequence + 1;
								
								if (result.Contains("serverTime"))
								{
									// Stores server time minus seconds since startup, so adding
									// realtimeSinceStartup later gives the current server time. At
									// 100 s after startup, the stored value is 100 s before the
									// reported time.
									this.ServerProperty.ServerTime = Convert.ToDateTime((string) result["serverTime"]).AddSeconds(-Time.realtimeSinceStartup);
								}
								
								successCallback(result);
								
								if (result.Contains("payload"))
								{
									PayloadHandler.handle((Hashtable) result["payload"]);
								}
							}
						}
					}
					catch (System.Exception ex)
					{
						Debug.LogError("NetworkManager::ApiCaller callback error msg : " + ex.Message);
						Debug.LogError("NetworkManager::ApiCaller callback error trace : " + ex.StackTrace);
						MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "MSG_SERVER_FAULT", "RETRY", "GO_TITLE", OnMessageBoxCallback_RetryRequest, string.Empty);
						
						if (Root.Instance.CommonUIManager != null)
						{
							Root.Instance.CommonUIManager.HideServerLoading();
						}
					}
				 
					// retry is false here unless ErrorHandler asked for one, so an ordinary reply
					// always advances the queue.
					if (!retry)
					{
						NextRequest();
					}
				}
			}
			else if (www != null && !www.isDone)
			{
				Debug.Log("ApiCaller error : " + www.error);
				
				// A failure within one second of sending uses the silent auto retry; a slower one
				// goes straight to the user dialog.
				if (retry)
				{
									if ((Time.realtimeSinceStartup - StartSendRequestTime) < 1)
									{
											RetryRequest(true);
									}
									else
									{
											RetryRequest();
									}
							}
							else
							{
									NextRequest();
							}
			}
		}
	
					/// <summary>
					/// One queued API call with its encoded options. It stays at the queue head
					/// while in flight, and Do may run again on each retry.
					/// </summary>
					public class Request : IRequest
					{
						public string url;
						public string funcName;
						public object[] args;
						public Action<Hashtable>[] callback;
						public bool checkTimeOut;
						public bool hideProgressUI;
						public bool retry;
						public bool haveSequence;
						public string payload;
			
						/// <summary>
						/// A zero sequence slot gets the current counter, and that value is kept on
						/// retry. A value below the counter means the server has moved past it, so
						/// the request is dropped and the next one sent. The send and keepalive
						/// timers restart here. Coroutines are started by name so that CheckTimeOut
						/// can stop ApiCaller.
						/// </summary>
						public void Do()
						{
							if (this.haveSequence)
							{
								var seq = (int)this.args[2];
					
								if (seq == 0)
								{
									this.args[2] = NetworkManager.Instance.ServerProperty.Sequence;
									Debug.Log("[NEW] CallRpc sequence : " + NetworkManager.Instance.ServerProperty.Sequence + " ,funcName : " + funcName);
								}
								else
								{
									if (seq < NetworkManager.Instance.ServerProperty.Sequence)
									{
										Debug.Log("[WRONG] CallRpc sequence(prev:" + seq + ",cur:" + NetworkManager.Instance.ServerProperty.Sequence + ") ,funcName : " + funcName);
										NetworkManager.Instance.DequeRequest();
										NetworkManager.Instance.ChangeState(StateType.IDLE);
										NetworkManager.Instance.SendRequest();
										return;
									}
						
									Debug.Log("[RETRY] CallRpc sequence(prev:" + seq + ",cur:" + NetworkManager.Instance.ServerProperty.Sequence + ") ,funcName : " + funcName);
								}
							}
							else
							{
								Debug.Log("CallRpc no sequence : funcName : " + funcName);
							}
				
							byte[] data = NetworkManager.Instance.EncodePacket(funcName, args, payload);
				
							NetworkManager.Instance.StartSendRequestTime = Time.realtimeSinceStartup;
							NetworkManager.Instance.SendKeepAliveTime = Time.realtimeSinceStartup;
				
							WWW www = null;
							try
							{
								www = new WWW(this.url, data);
							}
							catch (Exception)
							{
								if (Root.Instance.CommonUIManager != null)
								{
									Root.Instance.CommonUIManager.HideServerLoading();
								}
					
								NetworkManager.Instance.RetryRequest();
								return;
							}
				
							if (checkTimeOut)
							{
								NetworkManager.Instance.StartCoroutine("CheckTimeOut", www);
							}
				
							NetworkManager.Instance.StartCoroutine("ApiCaller", new object[] { www, callback, hideProgressUI, retry });
						}
					}
	
					public interface IRequest
					{
						void Do();
					}
	
					/// <summary>
					/// FIFO of Request objects. The head is the one being sent or awaiting a reply.
					/// </summary>
					private Queue wwwQueue = new Queue();
	
					private Dictionary<string, WWW> queryHistory = new Dictionary<string, WWW>();
	
					/// <summary>
					/// Measured in CheckTimeOut loop passes of roughly one second each.
					/// </summary>
					private float timeOut = 20;
	
					/// <summary>
					/// True when nothing is in flight. RegisterRequest sends at once only in that
					/// case.
					/// </summary>
					private bool idle = true;
	
					/// <summary>
					/// Silent resends since the last decoded reply. It is reset by any decoded
					/// reply and by a manual retry.
					/// </summary>
					private int autoRetryCount = 0;
					private int autoRetryMaxCount = 1;
	
					/// <summary>
					/// Set through ChangeState. ApiCaller checks for MANUAL_RETRY_REQUEST so it can
					/// hide the retry box when a reply arrives.
					/// </summary>
					public enum StateType
					{
						IDLE,
						REQUEST,
						RESPONSE,
						MANUAL_RETRY_REQUEST,
						AUTO_RETRY_REQUEST,
						MANUAL_GO_TITLE_REQUEST,
					}
	
					/// <summary>
					/// Payload strings from AddPayload waiting to be attached to the next
					/// registered request.
					/// </summary>
					private List<string> listPayload = new List<string>();
}
