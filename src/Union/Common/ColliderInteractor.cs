using System;
using System.Collections.Generic;
using UnityEngine;

namespace Union.Common
{
/// <summary>
/// Input on a collider of this object or its children (a PolygonCollider2D): each frame the keys
/// pressed, the mouse over it (the front-most collider under the mouse wins) and its presses, drags
/// and releases become the OnColliderInteractorIs* calls.
/// </summary>
public class ColliderInteractor : LoadableComponent
{
   // The enabled interactors; the first one runs the frame's input for all of them.
   private static List<ColliderInteractor> interactors = new List<ColliderInteractor>();
   // The interactor that took the press, until the release.
   private static ColliderInteractor pressedInteractor = null;
   private static KeyCode[] keyCodes = (KeyCode[])Enum.GetValues(typeof(KeyCode));

   // Events: a true result means handled.

   public virtual bool OnColliderInteractorIsKeyDown(KeyCode keyCode)
   {
      return false;
   }

   /// <summary>
   /// The mouse button is pressed on this collider; true takes the press (drags and release follow).
   /// </summary>
   public virtual bool OnColliderInteractorIsPressedOn(Vector3 pos)
   {
      return false;
   }

   public virtual bool OnColliderInteractorIsDraggingOn(Vector3 pos, bool isInside)
   {
      return false;
   }

   public virtual bool OnColliderInteractorIsReleasedOn(Vector3 pos, bool isInside)
   {
      return false;
   }

   public virtual void OnColliderInteractorIsBeforeOverChecking()
   { }

   public virtual void OnColliderInteractorIsAfterOverChecking()
   { }

   /// <summary>
   /// Every frame: whether the mouse is over this collider; level is 0 for the interactor under the
   /// mouse, -1 for the others.
   /// </summary>
   public virtual bool OnColliderInteractorIsOverOn(Vector3 pos, bool isOver, int level)
   {
      return false;
   }

   /// <summary>
   /// The press taken is lost (this interactor was disabled before the release).
   /// </summary>
   public virtual void OnColliderInteractorIsCancelledOn()
   { }

   // Input

   protected void OnEnable()
   {
      if (!interactors.Contains(this))
         interactors.Add(this);
   }

   protected void OnDisable()
   {
      interactors.Remove(this);
      if (pressedInteractor == this)
      {
         pressedInteractor = null;
         OnColliderInteractorIsCancelledOn();
      }
   }

   protected void Update()
   {
      // Objects destroyed without callbacks leave the list here.
      interactors.RemoveAll(item => item == null);
      if ((interactors.Count > 0) && (interactors[0] == this))
         ProcessInput();
   }

   private static void ProcessInput()
   {
      // A copy: the events may enable or disable interactors.
      ColliderInteractor[] all = interactors.ToArray();

      // Keys, offered to each interactor until one handles them.
      foreach (KeyCode keyCode in keyCodes)
      {
         if (!Input.GetKeyDown(keyCode))
            continue;
         foreach (ColliderInteractor interactor in all)
         {
            if ((interactor != null) && interactor.OnColliderInteractorIsKeyDown(keyCode))
               break;
         }
      }

      // The interactor under the mouse.
      Vector3 pos = GetMouseWorldPosition();
      ColliderInteractor over = null;
      RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
      if (hit.transform != null)
         over = Toolkit.GetAnyParent<ColliderInteractor>(hit.transform);
      if ((over != null) && !interactors.Contains(over))
         over = null;

      // Over checking.
      foreach (ColliderInteractor interactor in all)
      {
         if (interactor != null)
            interactor.OnColliderInteractorIsBeforeOverChecking();
      }
      foreach (ColliderInteractor interactor in all)
      {
         if (interactor != null)
            interactor.OnColliderInteractorIsOverOn(pos, interactor == over, (interactor == over) ? 0 : -1);
      }
      foreach (ColliderInteractor interactor in all)
      {
         if (interactor != null)
            interactor.OnColliderInteractorIsAfterOverChecking();
      }

      // Press, drags and release.
      if (Input.GetMouseButtonDown(0))
      {
         pressedInteractor = null;
         if ((over != null) && over.OnColliderInteractorIsPressedOn(pos))
            pressedInteractor = over;
      }
      else if (pressedInteractor != null)
      {
         bool isInside = (over == pressedInteractor);
         if (Input.GetMouseButtonUp(0) || !Input.GetMouseButton(0))
         {
            ColliderInteractor released = pressedInteractor;
            pressedInteractor = null;
            released.OnColliderInteractorIsReleasedOn(pos, isInside);
         }
         else
            pressedInteractor.OnColliderInteractorIsDraggingOn(pos, isInside);
      }
   }

   /// <summary>
   /// The mouse position in the world of the main camera (z = 0).
   /// </summary>
   private static Vector3 GetMouseWorldPosition()
   {
      Vector3 pos = Input.mousePosition;
      Camera camera = Camera.main;
      if (camera != null)
         pos = camera.ScreenToWorldPoint(pos);
      pos.z = 0.0f;
      return pos;
   }
}

} // Union.Common
