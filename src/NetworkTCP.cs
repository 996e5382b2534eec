/*
 * Holds an address, a port and a socket field, but does nothing with them.
 */
using UnityEngine;
using System.Net.Sockets;

public class NetworkTCP : MonoBehaviour
{
    public string ip;
    public int port;

    Socket _client;

    void Start () {
    }
	
	void Update () {
	
	}
}
