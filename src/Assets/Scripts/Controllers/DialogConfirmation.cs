/*
 * Yes/no dialog: Setup wires both buttons to record Result and close the view, so an OnClose
 * callback can read the choice, and fluent setters fill title and body, which need Load first.
 */
using RoadTrip2017.Views;

namespace RoadTrip2017.Controllers
{
	public class DialogConfirmation : DialogBase<DialogConfirmation, Views.DialogConfirmation>
	{
		public DialogResult Result { get; set; }

		public override void Setup() {
			dialogView.NoButton.onClick.RemoveAllListeners();
			dialogView.NoButton.onClick.AddListener(() => {
				Result = DialogResult.No;
				dialogView.Close();
			});

			dialogView.YesButton.onClick.RemoveAllListeners();
			dialogView.YesButton.onClick.AddListener(() => {
				Result = DialogResult.Yes;
				dialogView.Close();
			});
		}

		public DialogConfirmation SetBody(string body) {
			dialogView.Body.text = body;
			return this;
		}

		public override DialogConfirmation SetTitle(string title) {
			dialogView.Title.text = title;
			return this;
		}
	}
}
