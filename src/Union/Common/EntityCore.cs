/*
 * Gives each entity a slot in an EntityContainer and an action state machine. The container drives
 * it: AddEntity asks OnContainerIsChecking, then OnContainerIsSet records the slot index. Removal
 * goes through OnContainerIsRemoved, or, while the container is processing, through
 * SetAction(Removing) until the container's second pass. Each action or slot change renames the
 * GameObject via RefreshID, and the container's covering pass writes IsCovered.
 */
using UnityEngine;

namespace Union.Common
{
public class EntityCore : LoadableComponent
{
// Registration

   // Containing management.

   public bool IsContained
   { get { return mContainer != null; } }

   public EntityContainer Container
   { get { return mContainer; } }
   protected EntityContainer mContainer = null;

   // Get Container ID between 0 and Container's register entities count-1.

   public int ContainerID
   { get; private set; }

   // Unique ID (generated).

   public int UniqueID
   { get; private set; }

   // Utility.

   public bool IsContainedBy(EntityContainer container)
   { return container == mContainer; }

   // Life cycle

   public void AddTo(EntityContainer container = null)
   {
      // Without an argument, an EntityContainer found through Toolkit.GetAnyParent is used; if
      // none is found, nothing happens.
      if (container == null)
      {
         container = Toolkit.GetAnyParent<EntityContainer>(gameObject);
         if (container == null)
            return;
      }
      container.AddEntity(this);
   }

   public void RemoveIt()
   {
      if (!IsContained)
         return;

      Container.RemoveEntity(this);
   }

   public void DeleteIt()
   {
      if (!IsContained)
         return;

      Container.DeleteEntity(this);
   }

   // Events

   public virtual bool OnContainerIsChecking(EntityContainer container)
   {
      // With this base check, an entity already owned by another container is refused, so
      // AddEntity's transfer step is reached only when an override allows it.
      if ((mContainer != null) && (mContainer != container))
         return false;
      if (mAction != Actions.Alone)
         return false;
      return true;
   }
   
   public virtual void OnContainerIsSet(EntityContainer container, int containerID)
   {
      // Called both on first insertion and when RemoveEntity moves the last entity into a freed
      // slot, so the index is updated even when the container is unchanged.
      ContainerID = containerID;

      // Initialize UID if needed.
      if (UniqueID < 0)
         UniqueID = EntityContainer.NewUniqueID;

      // Check if container has been changed (or not).
      if (mContainer != container)
      {
         // Update states if container has been changed.
         mContainer = container;
         // Contained is forced here, bypassing OnActionIsChecking, which would refuse it.
         LastAction = mAction;
         mAction = Actions.Contained;
         ActionTimer = 0.0f;
         // Refresh ID and action events.
         RefreshID();
         OnActionIsSet(mAction);
      }
      else
      {
         // Just refresh ID.
         RefreshID();
      }
   }

   public virtual void OnContainerIsRemoved(EntityContainer container)
   {
      // Update states.
      mContainer = null;
      // -1 marks no slot; the container throws if it finds an out-of-range ID on removal.
      ContainerID = -1;
      LastAction = mAction;
      mAction = Actions.Alone;
      ActionTimer = 0.0f;
      // Refresh ID and action events.
      RefreshID();
      OnActionIsSet(mAction);
   }

   protected void RefreshID()
   {
      // Example: NameDefined "Chip", Game, ChipSimple, Kind "red", in container "Board" at slot 3
      // with UniqueID 7 gives "Chip.Game.ChipSimple.red {Board-3} (7)".
      string newID = NameDefined+"."+Placement.ToString()+"."+Type.ToString()+"."+Kind.ToString();
      if (IsContained)
         newID += " {"+Container.name+"-"+ContainerID+"}";
      if (UniqueID >= 0)
         newID += " ("+UniqueID+")";
      // Because gameObject.name is overwritten here, NameDefined is copied from it only once, at
      // loading.
      gameObject.name = newID;
      Name = newID;
      xRefreshInfo();
   }

   protected void xRefreshInfo()
   {
      xInfos =  ""
            +"Action:"+Action
            +"; Covered:"+IsCovered
         ;
   }

// Action history management

   private void LoadActions()
   {
      // Initialize variables.
      LastAction = Actions.Deleting;
      mAction = Actions.Alone;
   }

   public enum Actions :int { Alone, Contained, Inactive, Active, Selected, Processing, Ready, Disappearing, Finished, Removing, Deleting }
   public void SetAction(Actions action)
   {
      // Define last action (for history).
      if (mAction == action)
         return;
      // A refused change leaves the action, timer and name untouched.
      if (!OnActionIsChecking(action))
         return;
      LastAction = mAction;
      mAction = action;
      // Reset timer.
      ActionTimer = 0.0f;
      // Refresh ID and action events.
      RefreshID();
      OnActionIsSet(mAction);
   }

   protected virtual bool OnActionIsChecking(Actions action)
   {
      // An uncontained entity cannot change action, and Alone and Contained are reserved for the
      // container callbacks.
      if ((mAction == Actions.Alone) || (action == Actions.Alone) || (action == Actions.Contained))
         return false;
      // Deleting is terminal; the container destroys such entities in its second processing pass.
      if (mAction == Actions.Deleting)
         return false;
      // Once an entity is marked Removing, only an upgrade to Deleting is accepted.
      if ((mAction == Actions.Removing) && (action != Actions.Deleting))
         return false;
      return true;
   }

   protected virtual void OnActionIsSet(Actions action)
   { }

// Progressing action by the given time.
   
   public virtual void OnProcessing(float time = 0.0f)
   {
      // The container passes Time.deltaTime each update and 0 when processing immediately; the
      // timer resets to 0 on every action change.
      ActionTimer += time;
   }

   public string Name
   { get; private set; }

   public Actions Action
   {
      get { return mAction; }
      set { SetAction(value); }
   }
   private Actions mAction = Actions.Alone;

   public Actions LastAction
   { get; set; }

   public float ActionTimer
   { get; private set; }

// Helpers

   public bool IsCovered
   {
      get { return mIsCovered; }
      set
      {
         // The container assigns IsCovered on every covering refresh, so the event fires only on
         // an actual change.
         if (mIsCovered == value)
            return;
         mIsCovered = value;
         OnCoveredIsChanged(mIsCovered);
      }
   }
   protected bool mIsCovered = false;

   /// <summary>
   /// In the container's covering test, the covering entity's OnCoveringOn is asked first, then the
   /// covered entity's OnCoverableBy; both must return true.
   /// </summary>
   public virtual bool OnCoveringOn(EntityCore e)
   {
      return true;
   }

   public virtual bool OnCoverableBy(EntityCore e)
   {
      return true;
   }

   protected virtual void OnCoveredIsChanged(bool isCovered)
   {
      xRefreshInfo();
   }
   
// Inspector settings.

   public string xInfos;

   public string NameDefined;
   public enum Placements :int { Game, Menu }

   public Placements Placement = Placements.Game;

   public Types Type = Types.Visual;
   public string Kind;

   public Color Color = Color.white;
   public Color32 ColorID32
   { get { return (Color32)Color; } }
   public int ColorID
   {
      get
      {
         Color32 c = ColorID32;
         // Packs ARGB into one int: opaque red (255,0,0,255) gives 0xFFFF0000, which is negative
         // because alpha fills the sign bit.
         return c.a<<24 | c.r<<0x10 | c.g<<0x8 | c.b;
      }
   }

   public Collider2D TriggerShape;
   public Collider2D HardShape;
   public Collider2D CoverableShape;

   public enum ShapeSelectors :int { TriggerShape, HardShape, CoverableShape }

// Properties

   public enum Types :int
   {
      None = 0,
      Visual = 10,
       Trigger = 11, Collider = 12, Collectible = 13, MovableOnce=14, Movable=15,
      ChipSimple = 30, ChipPowerUp = 31, ChipSpecial = 32, ChipCollectible = 33, ChipBlock = 34, ChipJoker = 35,
      HOCollectible = 40, HOSimple = 41, HOPair = 42,
      MenuCollectible = 50, MenuReferer = 51, MenuResult = 52
   }

   public string EntityID
   { get { return gameObject.name; } }

// Load components

   protected override void OnComponentIsLoading()
   {
      // Ancestor initialization.
      base.OnComponentIsLoading();

      // Initialize variables.
      if (string.IsNullOrEmpty(NameDefined))
         NameDefined = gameObject.name;
      // Reset to -1 so the next OnContainerIsSet draws a fresh ID from the container's static
      // counter, which starts at 1.
      UniqueID = -1;
      IsCovered = false;

      // Action history management.
      LoadActions();
   }

   /// <summary>
   /// While the container is processing, RemoveEntity only marks this entity Removing instead of
   /// detaching it.
   /// </summary>
   protected override void OnComponentIsDestroying()
   {
      // Remove from container if contained.
      if (IsContained)
         Container.RemoveEntity(this);

      // Ancestor deleting.
      base.OnComponentIsDestroying();
   }

}

} // Union.Common
