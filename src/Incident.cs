/*
 * Represents one incident in an environment room, with health that goes down on each tap and a
 * state that moves from Created to Started to Ended. Tapping a started incident lowers Health and
 * saves game data; when Health reaches zero, the incident is handed to
 * IncidentsManager.EndIncident. The incident converts to and from a dictionary for saving, and
 * restoring rejects bad numbers and rooms that are not purchased. The resource object is looked up
 * by name from the incidents manager's library.
 */
using System.Collections.Generic;
using UnityEngine;

public class Incident
{
    public enum State
    {
        Created,
        Started,
        Ended,
    }

    
    private GameObject m_resource;

    public Incident(int environment, int room, string resource, int health)
    {
        Environment = environment;
        Room = room;
        ResourceName = resource;
        Health = health;
        MaxHealth = health;
        CurrentState = State.Created;
    }

    public State CurrentState { get; private set; }
    public int Environment { get; private set; }
    public int Room { get; private set; }
    public string ResourceName { get; private set; }

    public int MaxHealth { get; private set; }
    public int Health { get; private set; }

    public CurrencyGenerator CurrencyGenerator
    {
        get
        {
            return CurrencyGeneratorManager.Instance.GetGenerator(Environment, Room);
        }
    }

    public GameObject ResourceObject
    {
        get
        {
            // The result is cached. If the lookup returned null, it is tried again on the next
            // read.
            if (m_resource == null)
            {

                m_resource = SingletonInstance<IncidentsManager>.Instance.ResourceLibrary.GetResource(ResourceName);
            }
            return m_resource;
        }
    }

	public IncidentsResource Resource
    {
        get
        {
            return ResourceObject.GetComponent<IncidentsResource>();
        }
    }

	public Dictionary<string, object> ToDictionary()
	{
		Dictionary<string, object> incident = new Dictionary<string, object>();

		incident.Add("Environment", Environment);
		incident.Add("Room", Room);
		incident.Add("ResourceName", ResourceName);
		incident.Add("Health", Health);
		incident.Add("MaxHealth", MaxHealth);

		return incident;
	}

	public static Incident FromDictionary(Dictionary<string, object> data)
	{
		if (data == null)
		{
			return null;
		}

		object environmentData, roomData, resourceData, healthData, maxHealthData;
		// All five keys must be present. Values are parsed from their string form, so both ints
		// and numeric strings are accepted.
		if(data.TryGetValue("Environment", out environmentData) &&
			data.TryGetValue("Room", out roomData) &&
			data.TryGetValue("ResourceName", out resourceData) &&
			data.TryGetValue("Health", out healthData) &&
			data.TryGetValue("MaxHealth", out maxHealthData))
		{
			int currentHealth = 0, maximumHealth = 0;
			int.TryParse(healthData.ToString(), out currentHealth);
			int.TryParse(maxHealthData.ToString(), out maximumHealth);

			int environment, room;
			// An entry with zero, negative or unparsable health is not restored.
			if(currentHealth > 0 && maximumHealth > 0 &&
				int.TryParse(environmentData.ToString(), out environment) &&
				int.TryParse(roomData.ToString(), out room))
			{
				var list = CurrencyGeneratorManager.Instance.GetGeneratorList(environment);
				var generator = CurrencyGeneratorManager.Instance.GetGenerator(environment, room);
				//Check if the environment and room are actually purchased
				if(list != null && list.IsPurchased && generator != null && generator.IsPurchased)
				{
					// The incident is built with max health and then given the saved current
					// health. A restored incident starts in Created.
					Incident i = new Incident(environment, room, resourceData.ToString(), maximumHealth);
					i.Health = currentHealth;
					return i;
				}
			}
		}

		return null;
	}

    public void StartIncident()
    {
        // Calls made in any state other than Created have no effect.
        if (CurrentState == State.Created)
        {
            CurrentState = Incident.State.Started;
        }
    }

    public void OnIncidentTapped()
    {
        // Taps are ignored unless the incident is Started. For example, Health 3 takes three taps,
        // and the third tap ends the incident. Data is saved on every counted tap, including the
        // last one.
        if (CurrentState == Incident.State.Started)
        {
            Health--;
            if (Health <= 0)
            {
                CurrentState = State.Ended;
                SingletonInstance<IncidentsManager>.Instance.EndIncident(this);
            }

            ClickerGameController.Instance.SaveData(false);
        }
    }
}
