/*
 * Defines what every skin element implements: field access by name, drawing, per-frame update,
 * mouse input, show and hide hooks, and a post-load integrity check. The track and directory
 * change hooks do nothing unless overridden.
 */
using SdlDotNet;
using Mobilus.Media;

namespace Mobilus.Skin.InterfaceObjects
{
    public abstract class InterfaceObject {

        public abstract object GetFieldValue(string FieldName);

        public abstract bool SetFieldValue(string FieldName, object Value);
        public abstract bool Render(Surface Screen, Surface BackgroundOn, bool Debug);
        public abstract bool Update();
        public abstract bool OnClick(MouseButtonEventArgs e);
        public abstract bool OnMouseMove(MouseMotionEventArgs e);
        public abstract void OnShow();
        public abstract void OnHide();
        public virtual void OnTrackChange(ChangedEventArgs e) {return;}
        public virtual void OnDirectoryChange(ChangedEventArgs e) {return;}
        public abstract bool IntegrityCheck();

    }

}
