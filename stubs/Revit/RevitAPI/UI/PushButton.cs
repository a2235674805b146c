// Stand-in: the host's push button on a ribbon panel.
namespace Autodesk.Revit.UI
{
	using System.Windows.Media;

	/// <summary>A ribbon button that runs a command class.</summary>
	public class PushButton : RibbonItem
	{
		// Typed object so the graphics library is needed only when an image is set.
		private object m_largeImage;
		private object m_image;

		internal PushButton(PushButtonData data) : base(data.Name, data.Text)
		{
			AssemblyName = data.AssemblyName;
			ClassName = data.ClassName;
			AvailabilityClassName = data.AvailabilityClassName;
			ToolTip = data.ToolTip;
		}

		public string AssemblyName { get; }

		public string ClassName { get; }

		public string AvailabilityClassName { get; set; }

		public ImageSource LargeImage
		{
			get { return (ImageSource)m_largeImage; }
			set { m_largeImage = value; }
		}

		public ImageSource Image
		{
			get { return (ImageSource)m_image; }
			set { m_image = value; }
		}
	}
}
