/*
 * Holds gift data as plain in-memory state on a singleton, for eight groups named one through
 * seven plus all. Each group has one integer state and four integer gift IDs, and the object also
 * holds two 8-by-4 integer tables and a seven-slot integer array. Nothing here reads or changes
 * this data on its own. Other code writes values through the public properties or arrays and reads
 * back whatever was last assigned. Every property is a bare pass-through with no range checks, and
 * any ID never assigned reads as 100001.
 */
using UnityEngine;

public class SevenGiftInfoManager : Singleton<SevenGiftInfoManager>, ICollectionSingleton
{
	/// <summary>
	/// Public flag with no logic attached here; it starts false and changes only when other code
	/// sets it.
	/// </summary>
	public bool canSeeGift;
	
	/// <summary>
	/// Per-group state values, all zero until assigned; nothing in this class interprets them, so
	/// their meaning lies with whatever code writes them.
	/// </summary>
	private int _oneGiftState;
	private int _twoGiftState;
	private int _threeGiftState;
	private int _fourGiftState;
	private int _fiveGiftState;
	private int _sixGiftState;
	private int _sevenGiftState;
	private int _allGiftState;
	
	/// <summary>
	/// Both tables are 8 rows by 4 columns, the same shape as the eight ID groups of four below,
	/// and every cell starts at zero; an index past row 7 or column 3 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public int[,] giftDay = new int[8,4];
	public int[,] giftTime = new int[8,4];
	/// <summary>
	/// Seven slots, index 0 to 6, all zero at first; this is one fewer than the table rows above,
	/// so a row index of 7 cannot be used here.
	/// </summary>
	public int[] giftResign = new int[7];
	
	/// <summary>
	/// Every gift ID starts at the same value, 100001, so a group whose IDs were never assigned
	/// looks the same as one explicitly set to that value.
	/// </summary>
	private int _oneGiftID1    = 100001;
	private int _oneGiftID2    = 100001;
	private int _oneGiftID3    = 100001;
	private int _oneGiftID4    = 100001;
	private int _twoGiftID1    = 100001;
	private int _twoGiftID2    = 100001;
	private int _twoGiftID3    = 100001;
	private int _twoGiftID4    = 100001;
	private int _threeGiftID1  = 100001;
	private int _threeGiftID2  = 100001;
	private int _threeGiftID3  = 100001;
	private int _threeGiftID4  = 100001;
	private int _fourGiftID1   = 100001;
	private int _fourGiftID2   = 100001;
	private int _fourGiftID3   = 100001;	
	private int _fourGiftID4   = 100001;
	private int _fiveGiftID1   = 100001;
	private int _fiveGiftID2   = 100001;
	private int _fiveGiftID3   = 100001;
	private int _fiveGiftID4   = 100001;
	private int _sixGiftID1    = 100001;
	private int _sixGiftID2    = 100001;
	private int _sixGiftID3    = 100001;
	private int _sixGiftID4    = 100001;
	private int _sevenGiftID1  = 100001;
	private int _sevenGiftID2  = 100001;
	private int _sevenGiftID3  = 100001;
	private int _sevenGiftID4  = 100001;
	private int _allGiftID1    = 100001;
	private int _allGiftID2    = 100001;
	private int _allGiftID3    = 100001;
	private int _allGiftID4    = 100001;
	
	/// <summary>
	/// State properties store and return the backing field unchanged; negative or any other values
	/// are accepted exactly as given.
	/// </summary>
	public int	oneGiftState
	{	
		set {_oneGiftState = value;}
		get	{return _oneGiftState;}
	}
	
	public int twoGiftState
	{	
		set {_twoGiftState = value;}
		get	{return _twoGiftState;}
	}
	
	public int threeGiftState
	{	
		set {_threeGiftState = value;}
		get	{return _threeGiftState;}
	}
	
	public int fourGiftState
	{	
		set {_fourGiftState = value;}
		get	{return _fourGiftState;}
	}
	
	public int fiveGiftState
	{	
		set {_fiveGiftState = value;}
		get	{return _fiveGiftState;}
	}
	
	public int sixGiftState
	{	
		set {_sixGiftState = value;}
		get	{return _sixGiftState;}
	}
	
	public int sevenGiftState
	{	
		set {_sevenGiftState = value;}
		get	{return _sevenGiftState;}
	}
	
	/// <summary>
	/// ID properties follow one pattern, four per group with suffixes 1 to 4, each writing straight
	/// to its own field; setting one ID never touches the other IDs or the group's state.
	/// </summary>
	public int oneGiftID1
	{
		set { _oneGiftID1 = value;}
		get	{ return _oneGiftID1;}
	}
	
	public int oneGiftID2
	{
		set { _oneGiftID2 = value;}
		get	{ return _oneGiftID2;}
	}
	
	public int oneGiftID3
	{
		set { _oneGiftID3 = value;}
		get	{ return _oneGiftID3;}
	}
	
	public int oneGiftID4
	{
		set { _oneGiftID4 = value;}
		get	{ return _oneGiftID4;}
	}

	//twoGiftID;
	public int twoGiftID1
	{
		set { _twoGiftID1 = value;}
		get	{ return _twoGiftID1;}
	}
	
	public int twoGiftID2
	{
		set { _twoGiftID2 = value;}
		get	{ return _twoGiftID2;}
	}
	
	public int twoGiftID3
	{
		set { _twoGiftID3 = value;}
		get	{ return _twoGiftID3;}
	}
	
	public int twoGiftID4
	{
		set { _twoGiftID4 = value;}
		get	{ return _twoGiftID4;}
	}
	
	//threeGiftID;
	public int threeGiftID1
	{
		set { _threeGiftID1 = value;}
		get	{ return _threeGiftID1;}
	}
	
	public int threeGiftID2
	{
		set { _threeGiftID2 = value;}
		get	{ return _threeGiftID2;}
	}
	
	public int threeGiftID3
	{
		set { _threeGiftID3 = value;}
		get	{ return _threeGiftID3;}
	}
	
	public int threeGiftID4
	{
		set { _threeGiftID4 = value;}
		get	{ return _threeGiftID4;}
	}
	
	//fourGiftID;
	public int fourGiftID1
	{
		set { _fourGiftID1 = value;}
		get	{ return _fourGiftID1;}
	}
	
	public int fourGiftID2
	{
		set { _fourGiftID2 = value;}
		get	{ return _fourGiftID2;}
	}
	
	public int fourGiftID3
	{
		set { _fourGiftID3 = value;}
		get	{ return _fourGiftID3;}
	}
	
	public int fourGiftID4
	{
		set { _fourGiftID4 = value;}
		get	{ return _fourGiftID4;}
	}
	
	//fiveGiftID;
	public int fiveGiftID1
	{
		set { _fiveGiftID1 = value;}
		get	{ return _fiveGiftID1;}
	}
	
	public int fiveGiftID2
	{
		set { _fiveGiftID2 = value;}
		get	{ return _fiveGiftID2;}
	}
	
	public int fiveGiftID3
	{
		set { _fiveGiftID3 = value;}
		get	{ return _fiveGiftID3;}
	}
	
	public int fiveGiftID4
	{
		set { _fiveGiftID4 = value;}
		get	{ return _fiveGiftID4;}
	}
	
	//sixGiftID;
	public int sixGiftID1
	{
		set { _sixGiftID1 = value;}
		get	{ return _sixGiftID1;}
	}
	
	public int sixGiftID2
	{
		set { _sixGiftID2 = value;}
		get	{ return _sixGiftID2;}
	}
	
	public int sixGiftID3
	{
		set { _sixGiftID3 = value;}
		get	{ return _sixGiftID3;}
	}
	
	public int sixGiftID4
	{
		set { _sixGiftID4 = value;}
		get	{ return _sixGiftID4;}
	}
	
	//sevenGiftID;
	public int sevenGiftID1
	{
		set { _sevenGiftID1 = value;}
		get	{ return _sevenGiftID1;}
	}
	
	public int sevenGiftID2
	{
		set { _sevenGiftID2 = value;}
		get	{ return _sevenGiftID2;}
	}
	
	public int sevenGiftID3
	{
		set { _sevenGiftID3 = value;}
		get	{ return _sevenGiftID3;}
	}
	
	/// <summary>
	/// allGiftState sits among the seventh group's ID properties but behaves like the other state
	/// properties, backed by _allGiftState.
	/// </summary>
	public int allGiftState
	{	
		set {_allGiftState = value;}
		get	{return _allGiftState;}
	}
	
	public int sevenGiftID4
	{
		set { _sevenGiftID4 = value;}
		get	{ return _sevenGiftID4;}
	}
	
	/// <summary>
	/// The all group's four IDs complete the set and, like the others, read 100001 until assigned.
	/// </summary>
	public int allGiftID1
	{
		set { _allGiftID1 = value;}
		get	{ return _allGiftID1;}
	}
	
	public int allGiftID2
	{
		set { _allGiftID2 = value;}
		get	{ return _allGiftID2;}
	}
	
	public int allGiftID3
	{
		set { _allGiftID3 = value;}
		get	{ return _allGiftID3;}
	}
	
	public int allGiftID4
	{
		set { _allGiftID4 = value;}
		get	{ return _allGiftID4;}
	}
}
