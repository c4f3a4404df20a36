using RoadTrip2017.Game;
using UnityEngine;

namespace RoadTrip2017.Controllers
{
   public class DialogReshuffle : DialogBase<DialogReshuffle, global::RoadTrip2017.Views.DialogReshuffle>
   {
      public override void Setup()
      {
      }
   }
}
