/*
 * Yes/No/Later prompt. Each button stores its answer in Result and closes the view, so callers
 * read Result after the dialog closes.
 */
using RoadTrip2017.Audio;
using RoadTrip2017.Game;
using RoadTrip2017.Views;
using UnityEngine;

namespace RoadTrip2017.Controllers
{
   public class DialogRateUs : DialogBase<DialogRateUs, Views.DialogRateUs>
   {
      public enum RateUsResult
      {
         Yes,
         No,
         Later
      }

      /// <summary>
      /// Setup does not reset this. If the view closes without a button press, Result keeps its
      /// earlier value, or Yes, the enum's zero value, if it was never set.
      /// </summary>
      public RateUsResult Result { get; set; }

      public override void Setup()
      {
         // Listeners are cleared before each add so reopening the dialog does not stack click
         // handlers.
         dialogView.LaterButton.onClick.RemoveAllListeners();
         dialogView.LaterButton.onClick.AddListener(() =>
                                                     {
                                                        Result = RateUsResult.Later;
                                                        dialogView.Close();
                                                     });

         dialogView.NoButton.onClick.RemoveAllListeners();
         dialogView.NoButton.onClick.AddListener(() =>
                                                  {
                                                     Result = RateUsResult.No;
                                                     dialogView.Close();
                                                  });

         dialogView.YesButton.onClick.RemoveAllListeners();
         dialogView.YesButton.onClick.AddListener(() =>
                                                  {
                                                     Result = RateUsResult.Yes;
                                                     dialogView.Close();
                                                  });
      }
   }
}
