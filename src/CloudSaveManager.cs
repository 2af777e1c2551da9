/*
 * Base for a cloud save service whose Initialise, Profile, Load, Save and ShowUI do nothing here
 * and are virtual for platform subclasses. Stats holds a snapshot of progress numbers and gives it
 * value equality and an ordering, so two saves can be ranked. OnServiceReady marks the manager
 * Ready. OnCloudConflictResolved and OnCloudSaveChanged are plain delegate fields for other code
 * to assign and invoke.
 */
using System;
using UnityEngine;
using MelriLor.Core;
using System.Collections;

public class CloudSaveManager : SingletonInstance<CloudSaveManager>
{
    /// <summary>
    /// The save data stats.
    /// </summary>
    public class Stats
    {
        public Stats(double earnings, double mutants, double humans, double sessionCash, int resets, int actions)
        {
            LifetimeEarnings = earnings;
            LifetimeMutants = mutants;
            CurrentHumans = humans;
            CurrentSessionCash = sessionCash;
            LifetimeResets = resets;
            SaveableActions = actions;
        }
        
        public double LifetimeEarnings { get; private set; }              // Profile's lifetime earnings
        public double LifetimeMutants { get; private set; }               // Lifetime mutants
        public double CurrentHumans { get; private set; }                 // Mutants in current session
        public double CurrentSessionCash { get; private set; }            // Cash in current session
        public int LifetimeResets { get; private set; }                  // Lifetime resets
        public int SaveableActions { get; private set; }                 // Saveable action count at the time of saving
        
        // Human investors are worth the same as a mutant so add them to the total mutant count
        private double TotalMutants { get { return LifetimeMutants + CurrentHumans; } }
        
        public override string ToString()
        {
            return string.Format("Earnings {0}|Mutants {1}|Humans {2}|Resets {3}|Cash {4}|Actions {5}",
                LifetimeEarnings, LifetimeMutants, CurrentHumans, LifetimeResets, CurrentSessionCash, SaveableActions);
        }
        
        /// <summary>
        /// Routes through the == operator, so two Stats with equal fields are Equals; any other
        /// type falls back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Stats)
            {
                return obj as Stats == this;
            }
            
            return base.Equals(obj);
        }
        
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        
        public static bool operator ==(Stats a, Stats b)
        {
            // The casts to object keep these null checks from calling this same operator again.
            if ((object)a == null && (object)b == null) return true;
            if ((object)a == null || (object)b == null) return false;
            
            // All six fields must match exactly, doubles included.
            return (a.LifetimeEarnings == b.LifetimeEarnings &&
                a.LifetimeMutants == b.LifetimeMutants &&
                a.CurrentHumans == b.CurrentHumans &&
                a.LifetimeResets == b.LifetimeResets &&
                a.CurrentSessionCash == b.CurrentSessionCash &&
                a.SaveableActions == b.SaveableActions);
        }
        
        public static bool operator !=(Stats a, Stats b)
        {
            return (a == b) == false;
        }
        
        /// <summary>
        /// A strict ordering by priority: TotalMutants first, then LifetimeEarnings,
        /// LifetimeResets, CurrentHumans, CurrentSessionCash and SaveableActions, each deciding
        /// only when all earlier ones are equal. For example, a with 10 lifetime mutants and 5
        /// humans (total 15) beats b with 14 and 0 (total 14), even though b has more lifetime
        /// mutants. Both arguments are dereferenced without a null check, so a null argument
        /// throws.
        /// </summary>
        public static bool operator > (Stats a, Stats b)
        {
            if (a.TotalMutants > b.TotalMutants)
            {
                return true;
            }
            
            if (a.TotalMutants == b.TotalMutants &&
                a.LifetimeEarnings > b.LifetimeEarnings)
            {
                return true;
            }
            
            if (a.TotalMutants == b.TotalMutants &&
                a.LifetimeEarnings == b.LifetimeEarnings &&
                a.LifetimeResets > b.LifetimeResets)
            {
                return true;
            }
            
            if (a.TotalMutants == b.TotalMutants &&
                a.LifetimeEarnings == b.LifetimeEarnings &&
                a.LifetimeResets == b.LifetimeResets &&
                a.CurrentHumans > b.CurrentHumans)
            {
                return true;
            }
            
            if (a.TotalMutants == b.TotalMutants &&
                a.LifetimeEarnings == b.LifetimeEarnings &&
                a.LifetimeResets == b.LifetimeResets &&
                a.CurrentHumans == b.CurrentHumans &&
                a.CurrentSessionCash > b.CurrentSessionCash)
            {
                return true;
            }
            
            if (a.TotalMutants == b.TotalMutants &&
                a.LifetimeEarnings == b.LifetimeEarnings &&
                a.LifetimeResets == b.LifetimeResets &&
                a.CurrentHumans == b.CurrentHumans &&
                a.CurrentSessionCash == b.CurrentSessionCash &&
                a.SaveableActions > b.SaveableActions)
            {
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Mirrors the &gt; operator with the same field order, returning true only where a is
        /// strictly lower at the first differing field.
        /// </summary>
        public static bool operator < (Stats a, Stats b)
        {
            if (a.TotalMutants < b.TotalMutants)
            {
                return true;
            }
            
            if (a.TotalMutants == b.TotalMutants &&
                a.LifetimeEarnings < b.LifetimeEarnings)
            {
                return true;
            }
            
            if (a.TotalMutants == b.TotalMutants &&
                a.LifetimeEarnings == b.LifetimeEarnings &&
                a.LifetimeResets < b.LifetimeResets)
            {
                return true;
            }
            
            if (a.TotalMutants == b.TotalMutants &&
                a.LifetimeEarnings == b.LifetimeEarnings &&
                a.LifetimeResets == b.LifetimeResets &&
                a.CurrentHumans < b.CurrentHumans)
            {
                return true;
            }
            
            if (a.TotalMutants == b.TotalMutants &&
                a.LifetimeEarnings == b.LifetimeEarnings &&
                a.LifetimeResets == b.LifetimeResets &&
                a.CurrentHumans == b.CurrentHumans &&
                a.CurrentSessionCash < b.CurrentSessionCash)
            {
                return true;
            }
            
            if (a.TotalMutants == b.TotalMutants &&
                a.LifetimeEarnings == b.LifetimeEarnings &&
                a.LifetimeResets == b.LifetimeResets &&
                a.CurrentHumans == b.CurrentHumans &&
                a.CurrentSessionCash == b.CurrentSessionCash &&
                a.SaveableActions < b.SaveableActions)
            {
                return true;
            }
            
            return false;
        }
    }

    /// <summary>
    /// Set only by OnServiceReady and never cleared here.
    /// </summary>
    public bool Ready { get; private set; }
    /// <summary>
    /// Only subclasses can set this.
    /// </summary>
    public bool Destroyed { get; protected set; }

    public virtual void Initialise(CloudSaveManagerInstancer instancer) { }
    /// <summary>
    /// The base returns null, meaning no profile text is available.
    /// </summary>
    public virtual string Profile { get { return null; } }

    public static void LogCloudString(string tag)
    {
    }
    
    /// <summary>
    /// The base load just waits one frame and finishes.
    /// </summary>
    public virtual IEnumerator Load()
    {
        yield return null;
    }
    
    public virtual void Save(string profile, CloudSaveManager.Stats profileStats, string description)
    {
    }

    public void OnServiceReady(bool success)
    {
        // Ready becomes true whatever the success flag says.
        Ready = true;
    }

    public Action<string> OnCloudConflictResolved;
    public Action OnCloudSaveChanged;

    public virtual void ShowUI()
    {
    }
}
