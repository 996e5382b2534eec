using UnityEngine;
using System.Net;
using System.Net.Sockets;

public class Server : MonoBehaviour {

	public string address;
	public int port;

	private Socket _server = null;
	private Socket _acceptSocket = null;
	
	void Awake () 
	{
		_server = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		_server.Bind(new IPEndPoint(IPAddress.Parse(address),port));
		_server.Listen(50);

		SocketAsyncEventArgs e = new SocketAsyncEventArgs();
		e.Completed += Accept;
		_server.AcceptAsync(e);
	}

	void OnDestroy()
	{
		_server.Close();
	}

	void Accept(object sender , SocketAsyncEventArgs e)
	{
		_acceptSocket = e.AcceptSocket;

		SocketAsyncEventArgs recieveEventArgs = new SocketAsyncEventArgs();

		byte[] buff = new byte[2048];
		recieveEventArgs.SetBuffer(buff , 0 , buff.Length);
		recieveEventArgs.Completed += Recieve;


		e.AcceptSocket.ReceiveAsync(recieveEventArgs);

		e.AcceptSocket = null;
		_server.AcceptAsync(e);
	}

	void Recieve(object sender , SocketAsyncEventArgs e)
	{
		if(e.BytesTransferred <= 0 || e.SocketError != SocketError.Success)
		{
			return;
		}

		SocketAsyncEventArgs sendEventArgs = new SocketAsyncEventArgs();
		Message sendMessage = new Message(1,2);
		sendMessage.Push( 123456 ).PushEnd( true);

		sendEventArgs.SetBuffer(sendMessage.message , 0 , sendMessage.message.Length);
		sendEventArgs.Completed += Send;
	
		_acceptSocket.SendAsync(SendAsyncEventArgs(45554));
		_acceptSocket.SendAsync(SendAsyncEventArgs(4555434));
	}

	void Send(object sender , SocketAsyncEventArgs e)
	{
		if(e.SocketError != SocketError.Success)
		{
			return;
		}
	}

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
