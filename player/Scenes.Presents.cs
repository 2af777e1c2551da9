// The presents part of the "Game" scene: FairieManager's tuning and templates (three pests named by
// the pest types the missions count, the IVI drone, blank particles) and IncidentsManager's incident
// resources, one per kind in the Incidents table, each holding its health display, the trigger that
// taps it down and its prize display.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static readonly string[] s_incidentResources = { "incident_spiders", "incident_fire", "incident_zombies" };

		/// <summary>Sets up the FairieManager and IncidentsManager under root, with their templates under templates.</summary>
		static void AddPresents(Transform root, Transform templates)
		{
			var fairies = root.GetComponentInChildren<FairieManager>(true);
			fairies.IVIDroneMultiplierValue = 2;
			fairies.IVIDroneMultiplierDuration = 300;
			fairies.IVIDroneCooldownSeconds = 600;
			fairies.MinUnlocksForIviDrone = 10;
			fairies.HitParticleTemplates = fairies.DeathParticleTemplates = Add<FairieParticles>("FairieParticles", templates);
			fairies.PresentTemplates = new FairiePresent[]
			{
				AddPresent<FairiePresent>("char_present_rat", ClickerConstants.Prize.Cash, templates),
				AddPresent<FairiePresent>("char_present_vulture", ClickerConstants.Prize.Cash, templates),
				AddPresent<FairiePresent>("char_present_cockroach", ClickerConstants.Prize.Gold, templates),
			};
			fairies.PresentTemplates[2].prizeAmount = 1;
			fairies.IviTemplate = AddPresent<IVIPresent>("char_ivi_drone", ClickerConstants.Prize.Video, templates);
			// The drone's explosion shows its particles halfway.
			fairies.IviTemplate.Animation.GetClip("death").AddEvent(new AnimationEvent { functionName = "EnableDeathParticles", time = 0.5f });

			var incidents = root.GetComponentInChildren<IncidentsManager>(true);
			foreach (var name in s_incidentResources)
			{
				var resource = Add<IncidentsResource>(name, templates);
				var ui = Add<RoomIncidentUI>("Health", resource.transform);
				ui.HealthValue = Add<Text>("Value", ui.transform);
				ui.HealthSlider = Add<Image>("Slider", ui.transform);
				var trigger = Add<RoomIncidentTrigger>("Trigger", resource.transform);
				trigger.gameObject.AddComponent<Button>().onClick.AddListener(trigger.OnButtonPressed);
				var prize = Add<RoomIncidentPrize>("Prize", resource.transform);
				prize.CashContainer = Obj("Cash", prize.transform);
				prize.CashText = Add<Text>("Text", prize.CashContainer.transform);
				prize.MutantContainer = Obj("Mutants", prize.transform);
				prize.MutantText = Add<Text>("Text", prize.MutantContainer.transform);
				prize.GoldContainer = Obj("Gold", prize.transform);
				prize.GoldText = Add<Text>("Text", prize.GoldContainer.transform);
				foreach (var container in new[] { prize.CashContainer, prize.MutantContainer, prize.GoldContainer }) container.SetActive(false);
				incidents.ResourceLibrary.Objects.Add(resource.gameObject);
			}
		}

		static T AddPresent<T>(string name, ClickerConstants.Prize prize, Transform templates) where T : FairiePresent
		{
			var present = Add<T>(name, templates);
			present.gameObject.AddComponent<RectTransform>();
			// Tapped, each copy calls its own handler.
			present.gameObject.AddComponent<Button>().onClick.AddListener(present.OnTapPrize);
			present.ParticlesLocator = present.transform;
			present.EnvironmentVisuals = new FairiePresent.EnvironmentVisual[0];
			present.Animation = present.gameObject.AddComponent<Animation>();
			present.WalkAnimation = "walk";
			present.HitAnimation = "hit";
			present.DeathAnimation = "death";
			foreach (var clip in new[] { "walk", "hit", "death" }) present.Animation.AddClip(new AnimationClip(), clip);
			present.prizeType = prize;
			return present;
		}
	}
}
