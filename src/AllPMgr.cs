/// <summary>
/// Singleton whose methods all do nothing, and isOn always reports false.
/// </summary>
internal class AllPMgr : Singleton<AllPMgr>
{
	public void inputKey(int key, object o)
	{	
	}
	
	public bool isOn()
	{
		return false;
	}
	
	public void changeNotes(int level)
	{
	}
	
	public void update()
	{
	}
	
	public void space()
	{	
	}
}
