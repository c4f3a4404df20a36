/*
 * Binds the DialogReshuffle view to DialogBase with an empty Setup.
 */
using RoadTrip2017.Game;
using UnityEngine;

namespace RoadTrip2017.Controllers
{
   public class DialogReshuffle : DialogBase<DialogReshuffle, Views.DialogReshuffle>
   {
      public override void Setup()
      {
      }
   }
}
