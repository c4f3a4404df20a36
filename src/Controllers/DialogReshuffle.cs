using RoadTrip2017.Game;
using UnityEngine;
using Utility;

namespace RoadTrip2017.Controllers
{
   public class DialogReshuffle : DialogBase<DialogReshuffle, global::RoadTrip2017.Views.DialogReshuffle>
   {
      public override void Setup()
      {
      }
   }
}
