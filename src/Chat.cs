/*
 * Streams chat protocol bytes through an asynchronous socket client in both directions. ChatServer
 * queues the packets its ChatSender builds, under a lock, and hands them to the socket in Update.
 * Its OnComplete callback handles connect, disconnect and receive. Received bytes are appended to
 * a BufferBlock, the inherited Parse consumes whole packets from the start of that buffer, and the
 * consumed prefix is dropped before the next receive is posted. StreamingCryptTable returns table
 * bytes in sequence from a cursor that wraps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using Protocol;

/// <summary>
/// Two equal chunks hold the unparsed bytes, and only the active one is valid, so the data always
/// starts at offset 0 of Storage.
/// </summary>
public class BufferBlock
{
    public BufferBlock(int size)
    {
        chunks = new Chunk[] {
            new Chunk(size),
            new Chunk(size)};

        chunkIdx = 0;
        Usage = 0;
    }

    public byte[] Storage
    {
        get { return chunks[chunkIdx].Buffer; }
    }

    public int Usage
    {
        get; set;
    }

    public void Reset()
    {
        Usage = 0;
    }

    // pushback the received bytes to buffer storage
    public bool PushBackUsage(byte[] bytes, int size)
    {
        // Writes after the current data and throws rather than grow. With ChatServer's 16384-byte
        // block, a 4096-byte receive overflows only when more than 12288 unparsed bytes remain.
        byte[] currentStorage = chunks[chunkIdx].Buffer;
        
        // check the buffer full
        if ((Usage + size) > currentStorage.Length)
        {
            throw new Exception("PushBackUsage error.");
        }
        
        Buffer.BlockCopy(bytes, 0, currentStorage, Usage, (int)size);
        Usage += (int)size;
        return true;
    }

    /// <summary>
    /// Example: with Usage 100 and size 30, bytes 30..99 are copied to offset 0 of the other chunk,
    /// that chunk becomes active, and Usage becomes 70. When size equals Usage nothing is copied
    /// and Usage becomes 0.
    /// </summary>
    public void PopFrontUsage(int size)
    {
        // buffer usage compaction
        if (Usage > size)
        {
            int nCurrChunkIdx = chunkIdx;
            int nNextChunkIdx = (nCurrChunkIdx + 1) % 2;
            Buffer.BlockCopy(chunks[nCurrChunkIdx].Buffer, (int)size, chunks[nNextChunkIdx].Buffer, 0, (int)(Usage - size));
            chunkIdx = nNextChunkIdx;
        }
        
        Usage -= (int)size;
    }

    private class Chunk
    {
        public Chunk(int size)
        {
            Buffer = new byte[size];
        }

        public byte[] Buffer
        {
            get; set;
        }
    }

    private Chunk[] chunks;
    private int chunkIdx;
}

/// <summary>
/// Reset returns the cursor to the value given to the constructor.
/// </summary>
public class StreamingCryptTable
{
    private byte[] codes = new byte[] {
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

    private uint cursor;
    private uint initCursor;

    public StreamingCryptTable(uint nCursor)
    {
        initCursor = nCursor;
        SetCursor(nCursor);
    }
    public void Reset()
    {
        SetCursor(initCursor);
    }

    public void SetCursor(uint nCursor)
    {
        cursor = nCursor % (uint)codes.Length;
    }
    
    /// <summary>
    /// Returns the byte under the cursor and advances it. From the last entry, the modulo in
    /// SetCursor wraps it back to 0.
    /// </summary>
    public byte GetCode()
    {
        byte result = codes[cursor];
        SetCursor(++cursor);
        return result;
    }
}

public class ChatServer : Protocol.ChatReceiver
{
    public delegate void ConnectionEventHandler();
    /// <summary>
    /// Both start as no-op delegates so they can be invoked with no subscriber.
    /// ChatNetworkInterface replaces OnConnect for each target and adds to OnDisconnect.
    /// </summary>
    public ConnectionEventHandler OnConnect = () => { return; };
    public ConnectionEventHandler OnDisconnect = () => { return; };
    
    public ChatServer()
        : base()
    {
        // Four receive buffers' worth (16384 bytes), which leaves room for partial packets that
        // Parse has not consumed yet.
        BufferBlock = new BufferBlock(RecvBufferSize * 4);

        Socket = new SynchronizedSocketClient();
        Socket.OnSynchronizedComplete += OnComplete;

        Sender = new ChatSender();
        // Sending only queues the packet; it reaches the socket on the next Update.
        Sender.Send += (byte[] bytes) => { lock (sendQueueLock) { SendQueue.Enqueue(bytes); } return true; };
        Sender.GetPacketSequence += () => { lock (packetSeqLock) { return PacketSeq++; } };

        // The lambdas above read these fields only when they are invoked, so assigning them here
        // is still in time.
        SendQueue = new Queue();
        sendQueueLock = new object();

        PacketSeq = 0;
        packetSeqLock = new object();
    }

    public SynchronizedSocketClient Socket
    {
        get;
        private set;
    }

    public ChatSender Sender
    {
        get;
        private set;
    }

    public int RecvBufferSize
    {
        get { return 4096;  }
    }

    private BufferBlock BufferBlock
    {
        get; set;
    }

    private Queue SendQueue
    {
        get; set;
    }

    private uint PacketSeq
    {
        get; set;
    }

    private object sendQueueLock;
    private object packetSeqLock;

    private bool ResetNetwork()
    {
        BufferBlock.Reset();
        
        return true;
    }

    // connect to the game server
    public bool Connect(string hostNameOrAddress, int port)
    {
        return Socket.Connect(hostNameOrAddress, port);
    }

    // disconnect to the game server
    public bool Disconnect()
    {
        // OnDisconnect is raised only when Shutdown reports success.
        if (Socket.Shutdown())
        {
            OnDisconnect();
        }
        
        return true;
    }

    // shutdown the game server
    public bool Shutdown()
    {
        Socket.Shutdown();
        return true;
    }

    private bool RecvPending()
    {
        return Socket.RecvPending(new byte[RecvBufferSize]);
    }

    // update network communication
    public bool Update()
    {
        lock (sendQueueLock)
        {
            while (0 < SendQueue.Count)
            {
                byte[] bytes = SendQueue.Dequeue() as byte[];
                Socket.SendPending(bytes);
            }
        }

        if (Socket != null) Socket.Update();

        return true;
    }

    // process io complete event
    void OnComplete(SocketAsyncEventArgs e)
    {
        // Any failed operation counts as a disconnect, whatever it was.
        if (e.SocketError != SocketError.Success)
        {
            Socket.OnSocketError(e.SocketError);
            OnDisconnect();
        }
        else
        {
            // connect
            if (e.LastOperation == SocketAsyncOperation.Connect)
            {
                // The buffer is cleared before OnConnect so leftovers from an earlier connection
                // are never parsed. The first receive is posted after OnConnect has run.
                ResetNetwork();
                OnConnect();
                RecvPending();
            }
            // disconnect
            else if (e.LastOperation == SocketAsyncOperation.Disconnect)
            {
                OnDisconnect();
            }
            // sent
            else if (e.LastOperation == SocketAsyncOperation.Send)
            {
            }
            // recv
            else if (e.LastOperation == SocketAsyncOperation.Receive)
            {
                // continue to recv
                if (e.SocketError == SocketError.Success)
                {
                    // Bytes are decoded, appended, parsed from the start of Storage, and exactly
                    // the parsed count is dropped. For example, 300 buffered bytes holding one
                    // complete 120-byte packet leave 180 bytes. The next receive is posted only
                    // after this.
                    RecvStreamingDecoding(e.Buffer, 0, (int)e.BytesTransferred);
                    BufferBlock.PushBackUsage(e.Buffer, (int)e.BytesTransferred);
                    int parsed = Parse(BufferBlock.Storage, BufferBlock.Usage);
                    BufferBlock.PopFrontUsage(parsed);
                    RecvPending();
                }
                else if (e.SocketError == SocketError.ConnectionReset || e.SocketError == SocketError.TimedOut)
                {
                    OnDisconnect();
                }
            }
        }
    }

    private void SendStreamingEncoding(byte[] bytes, int length) {
    }

    private void RecvStreamingDecoding(byte[] bytes, int offset, int length)
    {
    }
}
