/*
 * Tag condition: a hashed name, and whether its absence is required instead.
 */
using UnityEngine;

[System.Serializable]
public class Tag
{
	public Tag()
	{
		this.hash = 0;
		this.inverse = false;
	}

	public int hash { get; set; }
	public bool inverse { get; set; }
}
