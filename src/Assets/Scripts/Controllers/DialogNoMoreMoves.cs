/*
 * Binds the DialogNoMoreMoves view to DialogBase with an empty Setup, adding no handlers.
 */
using RoadTrip2017.Game;
using RoadTrip2017.UI;
using RoadTrip2017.User;
using RoadTrip2017.Views;
using UnityEngine;

namespace RoadTrip2017.Controllers
{
   public class DialogNoMoreMoves : DialogBase<DialogNoMoreMoves, Views.DialogNoMoreMoves>
   {
      public override void Setup()
      {
      }
   }
}
