/*
 * Routes the collider input events of a button-like object to the TbGameScene above it in the
 * hierarchy, passing itself so the scene can read its Function. For key, press, drag and release
 * events the scene is asked first, and the base handler runs only when the scene returns false.
 * The before-over, after-over, over and cancel events reach both the scene and the base. The scene
 * is looked up lazily and cached, so none of this routing happens unless the object sits under a
 * TbGameScene.
 */
using UnityEngine;
using Union.Session;
using Union.Services;
using Union.Common;
using Union.Visuals;

namespace Selrerex
{
    public class TbInteractor : ColliderInteractor
    {
        public enum Functions
        {
            None,
            Background,
            Box,
            Home,
            Rules,
            Facebook,
            Exit,
            Continue,
            TooltipReady,
        }

        /// <summary>
        /// Passed to the scene with the interactor on every event; it starts as None.
        /// </summary>
        public TbInteractor.Functions Function = TbInteractor.Functions.None;

        private TbGameScene gameScene;

        public TbInteractor()
            : base()
        {
        }

        /// <summary>
        /// Looks the scene up with GetComponentInParent and caches it. When no parent has one the
        /// field stays null, so the search repeats on each access and every handler falls back to
        /// the base behaviour alone.
        /// </summary>
        public TbGameScene Scene
        {
            get
            {
                if (this.gameScene == null)
                {
                    this.gameScene = this.GetComponentInParent<TbGameScene>();
                }
                return this.gameScene;
            }
        }

        public override bool OnColliderInteractorIsKeyDown(KeyCode keyCode)
        {
            // A true answer from the scene consumes the key, so the base handler is skipped.
            if (this.Scene != null && this.Scene.OnButtonIsKeyDown(this, keyCode) == true)
            {
                return true;
            }
            return base.OnColliderInteractorIsKeyDown(keyCode);
        }

        public override bool OnColliderInteractorIsPressedOn(Vector3 pos)
        {
            if (this.Scene != null && this.Scene.OnButtonIsPressedOn(this, pos) == true)
            {
                return true;
            }
            return base.OnColliderInteractorIsPressedOn(pos);
        }

        public override bool OnColliderInteractorIsDraggingOn(Vector3 pos, bool isInside)
        {
            if (this.Scene != null && this.Scene.OnButtonIsDraggingOn(this, pos, isInside))
            {
                return true;
            }
            return base.OnColliderInteractorIsDraggingOn(pos, isInside);
        }

        public override bool OnColliderInteractorIsReleasedOn(Vector3 pos, bool isInside)
        {
            if (this.Scene != null && this.Scene.OnButtonIsReleasedOn(this, pos, isInside) == true)
            {
                return true;
            }
            return base.OnColliderInteractorIsReleasedOn(pos, isInside);
        }

        public override void OnColliderInteractorIsBeforeOverChecking()
        {
            if (this.Scene != null)
            {
                // The scene is notified first, and the base runs whether or not a scene exists.
                this.Scene.OnButtonIsBeforeOverChecking(this);
            }
            base.OnColliderInteractorIsBeforeOverChecking();
        }

        public override void OnColliderInteractorIsAfterOverChecking()
        {
            if (this.Scene != null)
            {
                this.Scene.OnButtonIsAfterOverChecking(this);
            }
            base.OnColliderInteractorIsAfterOverChecking();
        }

        public override bool OnColliderInteractorIsOverOn(Vector3 pos, bool isOver, int level)
        {
            // The base runs first so its work happens in every case. When a scene exists, the base
            // result is replaced by true and whatever OnButtonIsOverOn returns is not used.
            bool result = base.OnColliderInteractorIsOverOn(pos, isOver, level);
            if (this.Scene != null)
            {
                this.Scene.OnButtonIsOverOn(this, pos, isOver);
                result = true;
            }
            return result;
        }

        public override void OnColliderInteractorIsCancelledOn()
        {
            if (this.Scene != null)
            {
                this.Scene.OnButtonIsCancelledOn(this);
            }
            base.OnColliderInteractorIsCancelledOn();
        }
    }
}
