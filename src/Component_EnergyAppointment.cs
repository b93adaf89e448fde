using UnityEngine;

/// <summary>
/// The energy refill countdown: the time of the next energy unit it counts down to.
/// </summary>
public class Component_EnergyAppointment : MonoBehaviour
{
	public TimeStamp m_appointment;

	void Start()
	{
		m_appointment = Currencies.s_nextEnergyTime;
	}

	/// <summary>
	/// Takes the next-energy time again after a cheat changed it.
	/// </summary>
	public void Cheat_ApptChanged()
	{
		m_appointment = Currencies.s_nextEnergyTime;
	}
}
