/// <summary>
/// Keyed collection of club reward entries, each holding an item code, a times value and a days
/// value. itemName comes from ItemInformationManager and is empty when the code is unknown.
/// </summary>
public class ClubRewardsManager : CollectionSingleton<ClubRewardsManager, ClubRewardsManager.RewardInformation, int>
{
	public class RewardInformation
	{
		public int itemCode;

		public int times;

		public int days;

		public string itemName
		{
			get
			{
				ItemInformationManager.ItemInformation itemInformation = Singleton<ItemInformationManager>.instance[this.itemCode];
				return (itemInformation == null) ? string.Empty : itemInformation.itemName;
			}
		}

		/// <summary>
		/// When times and days are both -1, returns language text 17. When only times is -1,
		/// returns days followed by text 18. Otherwise returns "x" and times; for example, times 3
		/// gives "x3".
		/// </summary>
		public string unit
		{
			get
			{
				if (this.times == -1 && this.days == -1)
				{
					return UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_17];
				}
				if (this.times == -1)
				{
					return string.Concat(new object[]
					{
						this.days,
						UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_18]
					});
				}
				return "x" + this.times;
			}
		}
	}

	protected override int indexerFieldID
	{
		get
		{
			return 0;
		}
	}
}
