/*
 * Results dialog for a finished scene. Callers set the result properties before Setup. Setup
 * arranges the special-item icons and chooses between the accuracy-bonus and hint-used labels.
 * After the view opens, the score and time are compared with the cached bests for
 * CurrentSceneName, any new bests are stored and saved, and then every value goes to the view.
 */
using DG.Tweening;
using RoadTrip2017.Game;
using RoadTrip2017.UI;
using RoadTrip2017.Views;
using UnityEngine;
using Zenject;

namespace RoadTrip2017.Controllers
{
   public class DialogSceneComplete : DialogBase<DialogSceneComplete, Views.DialogSceneComplete>
   {
      public float Accuracy { get; set; }
      public int AccuracyBonus { get; set; }
      public int CurrentScore { get; set; }
      public float CurrentTime { get; set; }
      public int SpecialItemCount { get; set; }
      public bool IsSpecialItemFound { get; set; }
      public bool IsHintUsed { get; set; }

      public string CurrentSceneName { get; set; }

      [Inject]
      private CacheSceneLevels cachedSceneLevels;

      public override void Setup()
      {
         // SpecialItemCount already includes an item found this run. With a count of 3 and a find,
         // 2 are shown as held before and ShowSpecialItemFound(3) later presents the new one.
         var oldCount = IsSpecialItemFound ? SpecialItemCount - 1 : SpecialItemCount;
         // True only when nothing was found this run and the count has reached MaxSpecialItems.
         // For example, with a max of 5 and a count of 5 and no find, it is true.
         var isSpecialItemUnlocked = !IsSpecialItemFound && !(SpecialItemCount < userSettings.MaxSpecialItems);
         dialogView.SetupSpecialItems(userSettings.MaxSpecialItems, false, false);
         dialogView.SetupSpecialItems(oldCount, true, isSpecialItemUnlocked);

         dialogView.AccuracyBonus.gameObject.SetActive(!IsHintUsed);
         dialogView.HintUsed.gameObject.SetActive(IsHintUsed);

         dialogView.AfterOpenEvent -= OnAfterOpenEvent;
         dialogView.AfterOpenEvent += OnAfterOpenEvent;
      }

      private void OnAfterOpenEvent(UIManager uiManager)
      {
         var currentBestScore = cachedSceneLevels.GetBestScore(CurrentSceneName);
         // Strictly greater, so tying the best score is not a new best.
         var isNewBestScore = CurrentScore > currentBestScore;
         if (isNewBestScore)
         {
            currentBestScore = CurrentScore;
            cachedSceneLevels.SetBestScore(CurrentSceneName, currentBestScore);
         }

         var currentBestTime = cachedSceneLevels.GetBestTime(CurrentSceneName);
         // A stored best of zero counts as no time recorded, so the first completion always sets
         // it; after that, only a lower time replaces it.
         var isNewBestTime = Mathf.Approximately(currentBestTime, 0.0f) || currentBestTime > CurrentTime;
         if (isNewBestTime)
         {
            currentBestTime = CurrentTime;
            cachedSceneLevels.SetBestTime(CurrentSceneName, currentBestTime);
         }

         // Saved once, after both bests are updated, and before the view shows them.
         cachedSceneLevels.Save(CurrentSceneName, playerProfiles.GetPlayerProfileDataPath());

         dialogView.UpdateValues(Accuracy, AccuracyBonus, CurrentScore, currentBestScore, CurrentTime, currentBestTime,
                                 isNewBestScore, isNewBestTime, IsHintUsed);
         if (IsSpecialItemFound)
         {
            dialogView.ShowSpecialItemFound(SpecialItemCount);
         }
      }
   }
}
