/*
 * Registers four dependency properties and exposes each through a plain CLR wrapper. The static
 * constructor points the default style key at this type, so the control's look and its use of
 * these properties come from a theme style keyed on FrameControl. The class holds no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Scoreboard.App
{
	/// <summary>
	/// Wraps content in a frame with an optional title. The title bar can show an eye icon,
	/// and the framed content can be enabled or disabled.
	/// </summary>
	[ContentProperty("FrameContent")]
	public sealed class FrameControl : ContentControl
	{
		/// <summary>
		/// Bindings and styles find these properties by the names passed at registration. Framed
		/// content starts enabled and the eye icon starts hidden unless they are set.
		/// </summary>
		public static readonly DependencyProperty
			FrameTitleProperty = DependencyProperty.Register(ResourceStrings.ach(544098899), typeof(string),
			typeof(FrameControl)),

			FrameContentProperty = DependencyProperty.Register(ResourceStrings.ach(544098882), typeof(object),
			typeof(FrameControl)),

			IsFrameContentEnabledProperty = DependencyProperty.Register(ResourceStrings.ach(544098927), typeof(bool),
			typeof(FrameControl), new PropertyMetadata(true)),

			IsEyeIconShowingProperty = DependencyProperty.Register(ResourceStrings.ach(544098963), typeof(bool),
			typeof(FrameControl), new PropertyMetadata(false));

		static FrameControl()
		{

			// Without this override the control would use ContentControl's default style. With it,
			// WPF looks up a style keyed on FrameControl instead.
			DefaultStyleKeyProperty.OverrideMetadata( typeof( FrameControl ), new FrameworkPropertyMetadata( typeof( FrameControl )));
		}

		public FrameControl()
		{

		}

		public string FrameTitle
		{
			get{ return (string)GetValue(FrameTitleProperty); }
			set{ SetValue(FrameTitleProperty, value); }
		}

		/// <summary>
		/// The ContentProperty attribute makes FrameContent, not Content, the XAML content
		/// property, so child elements written inside the tag are stored here.
		/// </summary>
		public object FrameContent
		{
			get{ return GetValue(FrameContentProperty); }
			set{ SetValue(FrameContentProperty, value); }
		}

		public bool IsFrameContentEnabled
		{
			get{ return (bool)GetValue(IsFrameContentEnabledProperty); }
			set{ SetValue(IsFrameContentEnabledProperty, value); }
		}

		public bool IsEyeIconShowing
		{
			get{ return (bool)GetValue(IsEyeIconShowingProperty); }
			set{ SetValue(IsEyeIconShowingProperty, value); }
		}
	}
}
