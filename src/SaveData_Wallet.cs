using BrataRen.MergeDragons;

/// <summary>
/// Wallet balances and their caps; only the sync path (Export/Import) carries data, the binary
/// Write/Read leave the stream untouched.
/// </summary>
public class SaveData_Wallet : IBinarySerialization, ISyncObject
{
	public int m_emblems;
	public int m_stone;
	public int m_premium;
	public int m_energy;

	public int m_cap_emblems;
	public int m_cap_stone;
	public int m_cap_premium;
	public int m_cap_energy;

	public GGSyncObject Export()
	{
		SyncData_Wallet data = new SyncData_Wallet();
		data.SetValue(SyncData_Wallet.Keys.emblems.ToString(), m_emblems);
		data.SetValue(SyncData_Wallet.Keys.stone.ToString(), m_stone);
		data.SetValue(SyncData_Wallet.Keys.premium.ToString(), m_premium);
		data.SetValue(SyncData_Wallet.Keys.energy.ToString(), m_energy);

		data.SetValue(SyncData_Wallet.Keys.cap_emblems.ToString(), m_cap_emblems);
		data.SetValue(SyncData_Wallet.Keys.cap_stone.ToString(), m_cap_stone);
		data.SetValue(SyncData_Wallet.Keys.cap_premium.ToString(), m_cap_premium);
		data.SetValue(SyncData_Wallet.Keys.cap_energy.ToString(), m_cap_energy);
		
		return data;
	}
	
	/// <summary>
	/// Reads the same eight keys Export writes, so a key renamed in SyncData_Wallet.Keys must stay
	/// in step on both sides.
	/// </summary>
	public void Import(GGSyncObject syncData)
	{
		m_emblems = syncData.GetInt(SyncData_Wallet.Keys.emblems.ToString());
		m_stone = syncData.GetInt(SyncData_Wallet.Keys.stone.ToString());
		m_premium = syncData.GetInt(SyncData_Wallet.Keys.premium.ToString());
		m_energy = syncData.GetInt(SyncData_Wallet.Keys.energy.ToString());
		
		m_cap_emblems = syncData.GetInt(SyncData_Wallet.Keys.cap_emblems.ToString());
		m_cap_stone = syncData.GetInt(SyncData_Wallet.Keys.cap_stone.ToString());
		m_cap_premium = syncData.GetInt(SyncData_Wallet.Keys.cap_premium.ToString());
		m_cap_energy = syncData.GetInt(SyncData_Wallet.Keys.cap_energy.ToString());
	}

	public void Write( GGBinaryWriter w )
	{

	}

	public void Read( GGBinaryReader r )
	{

	}
}
