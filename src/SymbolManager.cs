/*
 * Holds a clan emblem as three indices: shape, back and image.
 */
using UnityEngine;



public class SymbolManager{

	public int emblem_shape{ get; set; }
	public int emblem_back{ get; set; }
	public int emblem_image { get; set; }

	public SymbolManager(int shape, int back, int image){

		emblem_shape = shape;
		emblem_back = back;
		emblem_image = image;

	}

	/// <summary>
	/// Unlike the constructor, this also stores the object as ClanWindow.Instance.symbol.
	/// </summary>
	public void Setup(int shape, int back, int image)
	{

		emblem_shape = shape;
		emblem_back = back;
		emblem_image = image;

        ClanWindow.Instance.symbol = this;
	}

	public override string ToString ()
	{
		return string.Format ("[SymbolManager: emblem_shape={0}, emblem_back={1}, emblem_image={2}]", emblem_shape, emblem_back, emblem_image);
	}
}
