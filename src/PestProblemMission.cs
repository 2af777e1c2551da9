/*
 * Tracks pest-destruction missions of three kinds, told apart by pest type and sector: a specific
 * type in any sector, any type in any sector, or any type in one sector. Each FairieManager
 * PestDestroyed event is filtered by type and sector. Matching events advance the count until it
 * reaches the target, when the handler unsubscribes and completes the mission. The Is… checks pick
 * the kind, which decides the title and description. PestProblemType and ClearThemOutType build
 * new missions, and saved ones come back from the keys ToDictionary writes.
 */
using System.Collections.Generic;
using System;
public class PestProblemMission : Mission
{
    private int m_required;
    private int m_done;
    /// <summary>
    /// Holds either "any" or one of PestProblemType.pestTypes, matched as a substring of the
    /// destroyed pest's type.
    /// </summary>
    private string m_pestType;
    /// <summary>
    /// Holds a sector index, or -1 to accept pests from every sector.
    /// </summary>
    private int m_requiredSector;

    public PestProblemMission(MissionType.MissionCategory category, string pestType, int amountRequired, int amountDone, int reward, bool complete, int requiredSector)
        : base(category, reward, complete)
    {
        this.m_required = amountRequired;
        this.m_done = amountDone;
        this.m_pestType = pestType;
        this.m_requiredSector = requiredSector;
        this.Init();
    }

    public PestProblemMission(Dictionary<string, object> dict)
        : base(dict)
    {
        object value = null;
        if (dict.TryGetValue("m_required", out value))
        {
            this.m_required = Convert.ToInt32(value);
        }
        if (dict.TryGetValue("m_done", out value))
        {
            this.m_done = Convert.ToInt32(value);
        }
        if (dict.TryGetValue("m_pestType", out value))
        {
            this.m_pestType = Convert.ToString(value);
        }
        if (dict.TryGetValue("m_requiredSector", out value))
        {
            this.m_requiredSector = Convert.ToInt32(value);
        }
        this.Init();
    }

    public override Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        base.AddCommonDictionary(dictionary);
        dictionary.Add("m_required", this.m_required);
        dictionary.Add("m_done", this.m_done);
        dictionary.Add("m_pestType", this.m_pestType);
        dictionary.Add("m_requiredSector", this.m_requiredSector);
        return dictionary;
    }

    public override string GetProgress()
    {
        return string.Format("{0} / {1}", this.m_done, this.m_required);
    }

    private void Init()
    {
        if (!base.Complete)
        {
            FairieManager.Instance.PestDestroyed += PestDestroyed;
        }
    }

    private void PestDestroyed(string type, int sectorIndex)
    {
        // The type matches if the reported name contains m_pestType, and "any" matches everything.
        // A sector of -1 accepts every index; otherwise the index must be equal.
        bool typeMatches = type.Contains(this.m_pestType) || this.m_pestType == "any";
        bool sectorMatches = sectorIndex == this.m_requiredSector || this.m_requiredSector == -1;
        if (typeMatches && sectorMatches)
        {
            this.m_done++;
            if (this.m_done >= this.m_required)
            {
                FairieManager.Instance.PestDestroyed -= PestDestroyed;
                base.SetCompleted();
            }
        }
    }

    /// <summary>
    /// Any sector with a specific pest type, as PestProblemType builds when it draws a type other
    /// than index 0.
    /// </summary>
    private bool IsPesticide()
    {
        if (this.m_requiredSector == -1 && this.m_pestType != PestProblemType.pestTypes[0])
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Any sector with the "any" type, as PestProblemType builds when it draws index 0.
    /// </summary>
    private bool IsPestProblem()
    {
        if (this.m_requiredSector == -1 && this.m_pestType == PestProblemType.pestTypes[0])
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// One sector with the "any" type, as ClearThemOutType builds.
    /// </summary>
    private bool IsClearThemOut()
    {
        if (this.m_requiredSector != -1 && this.m_pestType == PestProblemType.pestTypes[0])
        {
            return true;
        }
        return false;
    }

    private string GetPesticideDescription()
    {
        // Keys are numbered the other way round from pestTypes: index 1 uses Pesticide_3, index 3
        // uses Pesticide_2 and index 2 uses Pesticide_1. Each text is filled with the required
        // count.
        if (this.m_pestType == PestProblemType.pestTypes[1])
        {
            string format = LocalizationManager.Instance.GetLocalizedText("Pesticide_3_Desc", "Destroy {0} Rat Pests");
            return string.Format(format, this.m_required);
        }
        if (this.m_pestType == PestProblemType.pestTypes[3])
        {
            string format = LocalizationManager.Instance.GetLocalizedText("Pesticide_2_Desc", "Squash {0} Cockroach Pests");
            return string.Format(format, this.m_required);
        }
        if (this.m_pestType == PestProblemType.pestTypes[2])
        {
            string format = LocalizationManager.Instance.GetLocalizedText("Pesticide_1_Desc", "Squash {0} Vulture Pests");
            return string.Format(format, this.m_required);
        }
        // Only a type outside pestTypes entries 1 to 3 reaches this line.
        return string.Empty;
    }

    private string GetPestProblemDescription()
    {
        string localizedText = LocalizationManager.Instance.GetLocalizedText("Pest_Problem_Desc", "Squash {0} Pests");
        return string.Format(localizedText, this.m_required);
    }

    private string GetClearThemOutDescription()
    {
        // The English fallback has the count fixed at 100, matching ClearThemOutType; only the
        // sector name is filled in.
        string localizedText = LocalizationManager.Instance.GetLocalizedText("Clear_Them_Out_Desc", "Destroy 100 Pests in {0}");
        // Sectors are 0-based but location keys are 1-based: sector 2 looks up "Location3_Name",
        // and the key itself is the fallback text.
        int location = this.m_requiredSector + 1;
        string locationKey = "Location" + location + "_Name";
        string arg = LocalizationManager.Instance.GetLocalizedText(locationKey, locationKey);
        return string.Format(localizedText, arg);
    }

    /// <summary>
    /// At most one check is true, since they split on sector -1 and the "any" type. A specific
    /// sector with a specific type matches none of them and yields an empty string.
    /// </summary>
    public override string GetDescription()
    {
        if (this.IsPesticide())
        {
            return this.GetPesticideDescription();
        }
        if (this.IsPestProblem())
        {
            return this.GetPestProblemDescription();
        }
        if (this.IsClearThemOut())
        {
            return this.GetClearThemOutDescription();
        }
        return string.Empty;
    }

    private string GetPesticideTitle()
    {
        if (this.m_pestType == PestProblemType.pestTypes[1])
        {
            return LocalizationManager.Instance.GetLocalizedText("Pesticide_3_Name", "Pesticide");
        }
        if (this.m_pestType == PestProblemType.pestTypes[3])
        {
            return LocalizationManager.Instance.GetLocalizedText("Pesticide_2_Name", "Pesticide");
        }
        if (this.m_pestType == PestProblemType.pestTypes[2])
        {
            return LocalizationManager.Instance.GetLocalizedText("Pesticide_1_Name", "Pesticide");
        }
        return string.Empty;
    }

    public override string GetTitle()
    {
        if (this.IsPesticide())
        {
            return this.GetPesticideTitle();
        }
        // Checking ClearThemOut before PestProblem does not change the result, because at most one
        // is true.
        if (this.IsClearThemOut())
        {
            return LocalizationManager.Instance.GetLocalizedText("Clear_Them_Out", "Clear Them Out");
        }
        if (this.IsPestProblem())
        {
            return LocalizationManager.Instance.GetLocalizedText("Pest_Problem_Name", "Pest Problem");
        }
        return string.Empty;
    }
}
