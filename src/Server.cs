/*
 * Runs a TCP listener on the address and port set in the inspector. Accepted connections are
 * handled with SocketAsyncEventArgs callbacks. Each client gets a 2048-byte receive loop. Every
 * successful receive sends two messages and then waits to receive again. An error or a zero-byte
 * read closes that client.
 */
using UnityEngine;
using System.Net;
using System.Net.Sockets;

public class Server : MonoBehaviour {

	public string address;
	public int port;

	/// <summary>
	/// Holds only the most recently accepted client.
	/// </summary>
	private Socket _server = null;
	private Socket _acceptSocket = null;
	
	void Awake () 
	{
		_server = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		_server.Bind(new IPEndPoint(IPAddress.Parse(address),port));
		_server.Listen(50);

		SocketAsyncEventArgs e = new SocketAsyncEventArgs();
		e.Completed += Accept;
		// AcceptAsync returns false when it finishes at once, and then Completed is not raised.
		// The handler is therefore called directly here and at the other async calls.
		if(!_server.AcceptAsync(e))
			Accept(_server , e);
	}

	void OnDestroy()
	{
		_server.Close();
	}

	void Accept(object sender , SocketAsyncEventArgs e)
	{
		// On failure the accept loop ends, because no new accept is posted.
		if(e.SocketError != SocketError.Success || e.AcceptSocket == null)
		{
			return;
		}
		_acceptSocket = e.AcceptSocket;

		SocketAsyncEventArgs recieveEventArgs = new SocketAsyncEventArgs();

		byte[] buff = new byte[2048];
		recieveEventArgs.SetBuffer(buff , 0 , buff.Length);
		recieveEventArgs.Completed += Recieve;
		recieveEventArgs.UserToken = e.AcceptSocket;


		if(!e.AcceptSocket.ReceiveAsync(recieveEventArgs))
			Recieve(e.AcceptSocket , recieveEventArgs);

		// AcceptSocket must be cleared before the same args object can be reused for the next
		// accept.
		e.AcceptSocket = null;
		if(!_server.AcceptAsync(e))
			Accept(_server , e);
	}

	void Recieve(object sender , SocketAsyncEventArgs e)
	{
		Socket client = (Socket)e.UserToken;
		// A zero-byte read means the peer closed the connection.
		if(e.BytesTransferred <= 0 || e.SocketError != SocketError.Success)
		{
			client.Close();
			return;
		}

		SocketAsyncEventArgs sendEventArgs = new SocketAsyncEventArgs();
		Message sendMessage = new Message(1,2);
		sendMessage.Push( 123456 ).PushEnd( true);

		sendEventArgs.SetBuffer(sendMessage.message , 0 , sendMessage.message.Length);
		sendEventArgs.Completed += Send;
	
		client.SendAsync(SendAsyncEventArgs(45554));
		client.SendAsync(SendAsyncEventArgs(4555434));

		if(!client.ReceiveAsync(e))
			Recieve(client , e);
	}

	void Send(object sender , SocketAsyncEventArgs e)
	{
		if(e.SocketError != SocketError.Success)
		{
			return;
		}
	}

	/// <summary>
	/// Each send gets its own new args object, built from a Message holding the number, the
	/// characters of "sgs" and a closing bool.
	/// </summary>
	SocketAsyncEventArgs SendAsyncEventArgs(int i)
	{
		SocketAsyncEventArgs sendEventArgs = new SocketAsyncEventArgs();
		Message sendMessage = new Message(0,0);
		string s = "sgs";
		sendMessage.Push(i).Push(s.ToCharArray()).PushEnd(true);
	
		sendEventArgs.SetBuffer(sendMessage.message , 0 , sendMessage.message.Length);
		sendEventArgs.Completed += Send;

		return sendEventArgs;
	}


}
