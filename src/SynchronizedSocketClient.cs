using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// TCP client whose asynchronous connects, sends and receives complete on socket threads but are
/// handed to OnSynchronizedComplete only from Update, so the chat and battle servers handle them on
/// the thread that calls Update. A receive of zero bytes (the other side closed) comes back as
/// ConnectionReset.
/// </summary>
public class SynchronizedSocketClient
{
	public delegate void SynchronizedCompleteHandler(SocketAsyncEventArgs e);
	public delegate void SocketErrorHandler(SocketError error);

	public SynchronizedCompleteHandler OnSynchronizedComplete = (SocketAsyncEventArgs e) => { return; };
	public SocketErrorHandler OnSocketError = (SocketError error) => { return; };

	private Socket socket = null;
	private Queue<SocketAsyncEventArgs> completed = new Queue<SocketAsyncEventArgs>();
	private object completedLock = new object();

	public bool IsConnected()
	{
		return socket != null && socket.Connected;
	}

	/// <summary>
	/// Starts connecting to host and port, closing an earlier connection first; the result arrives
	/// as a Connect completion. False when the connect could not even start.
	/// </summary>
	public bool Connect(string hostNameOrAddress, int port)
	{
		Shutdown();

		try
		{
			socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			socket.NoDelay = true;

			SocketAsyncEventArgs e = NewEventArgs();
			IPAddress address;
			if (IPAddress.TryParse(hostNameOrAddress, out address))
			{
				e.RemoteEndPoint = new IPEndPoint(address, port);
			}
			else
			{
				e.RemoteEndPoint = new DnsEndPoint(hostNameOrAddress, port, AddressFamily.InterNetwork);
			}

			if (!socket.ConnectAsync(e))
			{
				Enqueue(e);
			}
			return true;
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.LogError("SynchronizedSocketClient.Connect : " + ex.Message);
			return false;
		}
	}

	/// <summary>
	/// Closes the connection; true when there was one to close.
	/// </summary>
	public bool Shutdown()
	{
		Socket old = socket;
		socket = null;
		if (old == null)
		{
			return false;
		}

		bool wasConnected = old.Connected;
		try
		{
			if (wasConnected)
			{
				old.Shutdown(SocketShutdown.Both);
			}
		}
		catch (SocketException)
		{
		}
		old.Close();

		lock (completedLock)
		{
			completed.Clear();
		}
		return wasConnected;
	}

	/// <summary>
	/// Starts a receive into buffer; the bytes arrive as a Receive completion.
	/// </summary>
	public bool RecvPending(byte[] buffer)
	{
		if (!IsConnected())
		{
			return false;
		}

		SocketAsyncEventArgs e = NewEventArgs();
		e.SetBuffer(buffer, 0, buffer.Length);
		try
		{
			if (!socket.ReceiveAsync(e))
			{
				Enqueue(e);
			}
		}
		catch (ObjectDisposedException)
		{
			return false;
		}
		return true;
	}

	public bool SendPending(byte[] bytes)
	{
		if (!IsConnected())
		{
			return false;
		}

		SocketAsyncEventArgs e = NewEventArgs();
		e.SetBuffer(bytes, 0, bytes.Length);
		try
		{
			if (!socket.SendAsync(e))
			{
				Enqueue(e);
			}
		}
		catch (ObjectDisposedException)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Hands every completion that arrived since the last call to OnSynchronizedComplete, oldest
	/// first.
	/// </summary>
	public void Update()
	{
		while (true)
		{
			SocketAsyncEventArgs e;
			lock (completedLock)
			{
				if (completed.Count == 0)
				{
					return;
				}
				e = completed.Dequeue();
			}
			OnSynchronizedComplete(e);
		}
	}

	private SocketAsyncEventArgs NewEventArgs()
	{
		SocketAsyncEventArgs e = new SocketAsyncEventArgs();
		e.Completed += (object sender, SocketAsyncEventArgs args) => { Enqueue(args); };
		return e;
	}

	private void Enqueue(SocketAsyncEventArgs e)
	{
		if (e.LastOperation == SocketAsyncOperation.Receive && e.SocketError == SocketError.Success && e.BytesTransferred == 0)
		{
			e.SocketError = SocketError.ConnectionReset;
		}

		lock (completedLock)
		{
			completed.Enqueue(e);
		}
	}
}
