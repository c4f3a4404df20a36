/*
 * Binds the DialogPuzzleComplete view to DialogBase with an empty Setup.
 */
using RoadTrip2017.Audio;
using RoadTrip2017.Game;
using RoadTrip2017.Views;

namespace RoadTrip2017.Controllers
{
   public class DialogPuzzleComplete : DialogBase<DialogPuzzleComplete, Views.DialogPuzzleComplete>
   {
      public override void Setup()
      {
      }
   }
}
