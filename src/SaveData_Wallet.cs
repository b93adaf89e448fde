/*
 * Stores each value in the sync object under the name of its SyncData_Wallet.Keys member, and in
 * the binary form as eight ints with no keys, balances first and then caps in matching order.
 */
using BrataRen.MergeDragons;

/// <summary>
/// Wallet balances and their caps, kept as a sync object (Export/Import) or in the binary save
/// format (Write/Read).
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
		// Each key is the enum member's name, so renaming a member changes the key that is written
		// here and read back in Import.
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
	
	public void Import(GGSyncObject syncData)
	{
		// Uses the same enum keys as Export, so each exported value returns to the field it came
		// from.
		m_emblems = syncData.GetInt(SyncData_Wallet.Keys.emblems.ToString());
		m_stone = syncData.GetInt(SyncData_Wallet.Keys.stone.ToString());
		m_premium = syncData.GetInt(SyncData_Wallet.Keys.premium.ToString());
		m_energy = syncData.GetInt(SyncData_Wallet.Keys.energy.ToString());
		
		m_cap_emblems = syncData.GetInt(SyncData_Wallet.Keys.cap_emblems.ToString());
		m_cap_stone = syncData.GetInt(SyncData_Wallet.Keys.cap_stone.ToString());
		m_cap_premium = syncData.GetInt(SyncData_Wallet.Keys.cap_premium.ToString());
		m_cap_energy = syncData.GetInt(SyncData_Wallet.Keys.cap_energy.ToString());
	}

	/// <summary>
	/// This order is the binary layout. Read must take the same eight values in the same order, and
	/// inserting a field anywhere but the end shifts every value after it when existing data is
	/// read.
	/// </summary>
	public void Write( GGBinaryWriter w )
	{
		w.Write(m_emblems);
		w.Write(m_stone);
		w.Write(m_premium);
		w.Write(m_energy);

		w.Write(m_cap_emblems);
		w.Write(m_cap_stone);
		w.Write(m_cap_premium);
		w.Write(m_cap_energy);
	}

	/// <summary>
	/// Reads the fields in the order Write writes them.
	/// </summary>
	public void Read( GGBinaryReader r )
	{
		m_emblems = r.Read<int>();
		m_stone = r.Read<int>();
		m_premium = r.Read<int>();
		m_energy = r.Read<int>();

		m_cap_emblems = r.Read<int>();
		m_cap_stone = r.Read<int>();
		m_cap_premium = r.Read<int>();
		m_cap_energy = r.Read<int>();
	}
}
