/*
 * Describes one selectable shader effect by display name, class name and thumbnail path, raising
 * PropertyChanged when each of these is set. The Shader getter creates the named effect on demand
 * and holds it only weakly, so an unused instance can be collected and is recreated on the next
 * read.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Effects;

namespace Zalverex.JalteVio.Controls
{
	public class EffectEntry : INotifyPropertyChanged
	{
		#region Fields
		/// <summary>
		/// A weak reference lets an effect that nothing else holds be garbage collected.
		/// </summary>
		private WeakReference _shader = null;
		private String _name;
		private string _className;
		private String _thumbnail;
		#endregion
		#region Public Properties

		public string Name
		{
			set
			{
				_name = value;
				RaisePropertyChanged("Name");
			}
			get
			{
				return _name;
			}
		}
		public string ClassName
		{
			set
			{
				_className = value;
				RaisePropertyChanged("ClassName");
			}
			get
			{
				return _className;
			}
		}

		public ShaderEffect Shader
		{
			get
			{
				try
				{
					// A collected or never created shader is rebuilt by reflection from ClassName
					// in the Zalverex.JalteVio.Controls assembly.
					if (_shader == null || _shader.IsAlive == false)
					{
                        // Shader类在项目Qomo.JalteVio.Controls中
                        if (this.ClassName != "Zalverex.JalteVio.Controls.Shaders.NoEffect")
                        {
                            // Activator.CreateInstance with an assembly and type name returns a
                            // handle that Unwrap turns into the object. A missing type or a
                            // failing constructor throws, and the catch returns null.
                            _shader = new WeakReference(Activator.CreateInstance("Zalverex.JalteVio.Controls", ClassName).Unwrap());
                        }
						
					}
					// For NoEffect nothing is created; with no earlier instance _shader is null
					// here, so the access throws and null is returned. A still-live instance is
					// returned even after ClassName changes.
					return _shader.Target as ShaderEffect;
				}
				catch
				{
					return null;
				}
			}
		}

        public string Thumbnail
        {
            set
            {
                _thumbnail = value;
                RaisePropertyChanged("Thumbnail");
            }
            get
            {
                return _thumbnail;
            }
        }

		#endregion

		#region Public Methods
		public event PropertyChangedEventHandler PropertyChanged;
		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
