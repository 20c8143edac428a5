using TallaRio;

namespace CynoRel
{
	/// <summary>
	/// New skin dialog: the name the editor selects the new skin by.
	/// </summary>
	public class AddScriptViewModel : WindowViewModel
	{
		public string Name { get { return Getstring(); } set { SetValue(value); } }
	}
}
