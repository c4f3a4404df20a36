/*
 * Fills a notification view's title and body text, with each setter returning this so the calls
 * can be chained before the dialog opens.
 */
using RoadTrip2017.Game;
using RoadTrip2017.Views;
using TMPro;
using UnityEngine;

namespace RoadTrip2017.Controllers
{
   public class DialogNotification : DialogBase<DialogNotification, Views.DialogNotification>
   {
      public override void Setup()
      {

      }

      public DialogNotification SetBody(string body)
      {
         dialogView.Body.text = body;
         return this;
      }

      /// <summary>
      /// Writes straight into the view's Title text.
      /// </summary>
      public override DialogNotification SetTitle(string title)
      {
         dialogView.Title.text = title;
         return this;
      }
   }
}
