/*
 * Keeps Edge records linking this chunk's GameObject to others; addEdge appends one starting here,
 * and RemoveEdge drops edges matching both ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class Chunk : MonoBehaviour
{
	public List<Edge> ConnectedChunks;

	void Start()
	{
		ConnectedChunks = new List<Edge>();
	}

	void Update()
	{

	}

	private void addEdge(GameObject endChunk)
	{
		Edge newEdge;
		newEdge = new Edge();
		newEdge.StartChunk = this.gameObject;
		newEdge.EndChunk = endChunk;

		ConnectedChunks.Add(newEdge);
	}

	private void RemoveEdge(GameObject startChunk, GameObject endChunk)
	{
		// The loop runs backward so RemoveAt never skips an entry, and every duplicate match is
		// removed.
		for (int i = ConnectedChunks.Count - 1; i >= 0; i--)
		{
			Edge oldEdge = ConnectedChunks[i];
			if (oldEdge.StartChunk == startChunk && oldEdge.EndChunk == endChunk)
			{
				ConnectedChunks.RemoveAt(i);
			}
		}
	}
}
