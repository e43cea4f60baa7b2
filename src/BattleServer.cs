using System;
using System.Net.Sockets;
using System.Collections;
using zlib;

/// <summary>
/// Battle server. 서버와 통신하기 위한 Interface 클래스
/// 소켓, 송신, 수신, 연결 해제, 큐 관련 기능을 제공한다.
/// </summary>
public class BattleServer : Protocol.BattleReceiver
{
    /// <summary>
    /// The connection event handler. 연결 핸들러 델리게이쉬
    /// </summary>
	public delegate void ConnectionEventHandler();

    /// <summary>
    /// The on connect. 접속 핸들러 프로퍼티
    /// </summary>
	public ConnectionEventHandler OnConnect = () => { };

    /// <summary>
    /// The on disconnect. 접속종료 핸들러 프로퍼티
    /// </summary>
	public ConnectionEventHandler OnDisconnect = () => { };

    /// <summary>
    /// The sync queue lock. 송신 대기열 sync object
    /// </summary>
	private System.Object sendQueueLock;

    /// <summary>
    /// The pack sequence lock. packet sequence sync object
    /// </summary>
	private System.Object packetSeqLock;

	/// <summary>
	/// Initializes a new instance of the <see cref="BattleServer"/> class.
	/// </summary>
	public BattleServer()
	{
		// Holds four receives of 4096 bytes, 16384 in all, so a partial packet left over by Parse
		// can wait for the next receive.
		this.BufferBlock = new BufferBlock(this.RecvBufferSize * 4);

        this.Socket = new SynchronizedSocketClient();
        this.Socket.OnSynchronizedComplete += OnComplete;

		// The handlers below read SendQueue and the locks when they run, not when they are added,
		// so the Sender must not be used before the assignments at the end of this constructor.
		this.Sender = new Protocol.BattleSender();
		// Event등록
		this.Sender.Send += (byte[] bytes) =>
		{
			// Only queues the bytes, which reach the socket on the next Update; the lock lets this
			// run on any thread.
			lock (this.sendQueueLock)
			{
				this.SendQueue.Enqueue(bytes);
			}
			return true;
		};

		this.Sender.GetPacketSequence += () =>
		{
			lock (this.packetSeqLock)
			{
				// Post-increment hands out the current value, so the first packet gets 0; in the
				// default unchecked context it wraps from 4294967295 to 0.
				uint rtn = this.PacketSeq++;
				return rtn;
			}
		};

		this.SendQueue = new Queue();
		this.sendQueueLock = new System.Object();
		this.PacketSeq = 0;
		this.packetSeqLock = new System.Object();
	}

	/// <summary>
	/// Gets the socket. Socket을 확인해 본다
	/// 네트워크 재연결을 위해 public get으로 Socket을 open합니다.
	/// </summary>
	/// <value>The socket.</value>
	public SynchronizedSocketClient Socket
	{
		get;
		private set;
	}

	/// <summary>
	/// Gets the sender. Sender를 확인해 본다
	/// </summary>
	/// <value>The sender.</value>
	public Protocol.BattleSender Sender
	{
		get;
		private set;
	}

    /// <summary>
    /// Gets the size of the receive buffer.
    /// </summary>
    /// <value>The size of the receive buffer.</value>
    public int RecvBufferSize
    {
        // 4096 bytes per receive.
        get { return 2 * 2048; }
    }

    /// <summary>
    /// Gets or sets the buffer block.
    /// </summary>
    /// <value>The buffer block.</value>
    private BufferBlock BufferBlock { get; set; }

    /// <summary>
    /// Gets or sets the send queue.
    /// </summary>
    /// <value>The send queue.</value>
    private Queue SendQueue { get; set; }

    /// <summary>
    /// Gets or sets the packet seq.
    /// </summary>
    /// <value>The packet seq.</value>
    private uint PacketSeq { get; set; }


	/// <summary>
	/// Resets the network.
	/// </summary>
    private bool ResetNetwork()
	{
        this.BufferBlock.Reset();
        return true;
	}

    /// <summary>
    /// 상태체크하고 2-1단계 : Connect 한다
    /// </summary>
    /// <param name="hostNameOrAddress">Host name or address.</param>
    /// <param name="port">Port.</param>
    public bool Connect(string hostNameOrAddress, int port)
	{
        bool isConnected = this.Socket.Connect(hostNameOrAddress, port);

        return isConnected;
    }

    /// <summary>
    /// 소켓 종료하고 상태설정
    /// </summary>
    public bool Disconnect()
    {
        // OnDisconnect fires only when Shutdown reports success.
        if (this.Socket.Shutdown())
        {
            this.OnDisconnect.Invoke();
        }

        return true;
    }

    /// <summary>
    /// Shutdown the socket.
    /// </summary>
	public bool Shutdown()
	{
		// Unlike Disconnect, this never raises OnDisconnect.
		this.Socket.Shutdown();
		return true;
	}

    /// <summary>
    /// Recv pending. 수신 비동기 ReceiveAsync --> OnComplete 
    /// </summary>
    private bool RecvPending()
    {
        return this.Socket.RecvPending(
            new byte[this.RecvBufferSize]);
    }


    /// <summary>
    /// Update this instance.
    /// </summary>
    /// 3단계 : 송신 데이터를 ServerBase에서 받아서 큐에 넣고, 큐 내용을 보내고 데이터 유지
    public bool Update()
    {
        // 3단계 : 송신 데이터를 ServerBase에서 받아서 큐에 넣고, 큐 내용을 보내고 데이터 유지
        lock (this.sendQueueLock)
        {
            // The whole queue is drained under the lock, so Send callers wait until every queued
            // packet has been handed to SendPending.
            while (0 < this.SendQueue.Count)		//큐에 항목이 있다면
            {
                byte[] arrByte = this.SendQueue.Dequeue() as byte[];
                this.Socket.SendPending(arrByte);
            }
        }

        if (this.Socket != null)
            this.Socket.Update();

        return true;
    }


    /// <summary>
    /// 소켓 비동기 작업 완료 처리 <see cref="BattleServer"/> class.
    /// </summary>
    /// <param name="e">E.</param>
    private void OnComplete(SocketAsyncEventArgs e)
    {

        // Any failed operation, whatever its kind, is reported to the socket and raises
        // OnDisconnect.
        if (e.SocketError != SocketError.Success)
        {
            // 네트웍 프로세스에 에러코드 전달
            this.Socket.OnSocketError(e.SocketError);
            this.OnDisconnect.Invoke();

            return;
        }

        // The buffer is reset first so bytes from an earlier connection are not parsed, and the
        // receive is posted last so no data is handled before OnConnect runs.
        if (e.LastOperation == SocketAsyncOperation.Connect)
        {
            this.ResetNetwork();		//버퍼 자체만 사라짐
            this.OnConnect();			//연결 이벤트
            this.RecvPending();			//수신 대기
        }
        else if (e.LastOperation == SocketAsyncOperation.Disconnect)
        {
            // 내부에서 Disconnect하면 접속 proc거치지 않기 때문에 이 함수를 호출해준다
            this.OnDisconnect();
        }
        else if (e.LastOperation == SocketAsyncOperation.Send)
        {
            // empty
        }
        else if (e.LastOperation == SocketAsyncOperation.Receive)
        {
            if (e.SocketError == SocketError.Success)
            {
                this.RecvStreamingDecoding(
                    e.Buffer, 0, e.BytesTransferred);
                // Appends after any leftover bytes from the previous receive.
                this.BufferBlock.PushBackUsage(
                    e.Buffer, e.BytesTransferred);

                //한 개 패킷 분해해서 OnPacket이 리턴되면 onReceive로...
                int cursor = this.Parse(
                    this.BufferBlock.Storage,
                    this.BufferBlock.Usage);
                // Drops only the bytes Parse consumed; an incomplete trailing packet stays at the
                // front for the next receive.
                this.BufferBlock.PopFrontUsage(cursor);

                // Re-armed only after parsing, so at most one receive is outstanding.
                this.RecvPending();
            }
            else if ((int)e.SocketError == 10054 ||		//FIN전송됨 강제종료
                     (int)e.SocketError == 10060)		//시간내에 응답없음
            {
                this.OnDisconnect();
            }
        }
    }

    /// <summary>
    /// Sends the streaming encoding.
    /// </summary>
    /// <param name="bytes">Bytes.</param>
    /// <param name="length">Length.</param>
    private void SendStreamingEncoding(byte[] bytes, int length)
    {
    }

    /// <summary>
    /// Recvs the streaming decoding.
    /// </summary>
    /// <param name="bytes">Bytes.</param>
    /// <param name="offset">Offset.</param>
    /// <param name="length">Length.</param>
    private void RecvStreamingDecoding(byte[] bytes, int offset, int length)
    {
    }
}
