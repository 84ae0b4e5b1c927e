using System.Collections.Generic;
using UnityEngine;

namespace Union.Common
{
public class EntityContainer : LoadableComponent
{

   public static int NewUniqueID
   { get { return entityUniqueID++; } }
   private static int entityUniqueID = 1;

   // Inspector settings.

   public GameObject Entities;
   public bool IsDestroyEntitiesAfterContainer = false;
   
   public EntityProcessings EntityProcessing = EntityProcessings.Never;
   public enum EntityProcessings { Never, EveryUpdate, Immediate }

   public CoveringRefreshings CoveringRefreshing = CoveringRefreshings.Never;
   public enum CoveringRefreshings { Never, EveryUpdate, Immediate }

   public LayerMask TriggerMask;
   public LayerMask InteractiveMask;
   public LayerMask CoveringMask;

   // Containing management.

   private int entityCounter = 0;
   private EntityCore[] entitiesByContainerID = new EntityCore[10];

   public bool IsProcessing
   { get { return processingCounter > 0; } }
   private int processingCounter = 0;

   // Loading this instance.

   private void LoadEntities()
   {
      // Initialize internal variables.
      if (Entities == null)
         Entities = gameObject;

      processingCounter = 0;

      // Collect entities.

      CollectEntities();
   }

   private void DeleteEntities()
   {
      // Delete entities.

      for (int i=entityCounter-1; i>=0; i--)
      {
         EntityCore entity = entitiesByContainerID[i];
         if (entity == null)
            continue;
         entitiesByContainerID[i] = Toolkit.Destroy(entity);
      }
      entityCounter = 0;
   }

   // Public containing management

   public void CollectEntities()
   {
      EntityCore[] items = Entities.GetComponentsInChildren<EntityCore>(true);
      foreach (EntityCore item in items)
         AddEntity(item);

      ImmediateProcessingOnEntities();
   } 

   public void AddEntity(EntityCore e)
   {
      if (e == null)
         return;

      // Initialize component.
      e.LoadComponent();

      // Check if the entity is already contained by this container.

      if (e.IsContainedBy(this))
         return;

      // Check if the entity accept being contained by this container.

      if (!e.OnContainerIsChecking(this))
         return;

      // Check if the entity is contained by someone else.

      if (e.IsContained)
      {
         // Detach from the old container first so the entity arrives here unowned. A processing
         // container only marks it for removal, so it is not added while still owned.
         e.Container.RemoveEntity(e);
         if (e.IsContained)
            return;
      }





      // Add entity to the container.

      if (entityCounter >= entitiesByContainerID.Length)
      {
         // Grows by about half plus one: 10 becomes 15, 15 becomes 22, so capacity always exceeds
         // the count.
         EntityCore[] tmpArray = new EntityCore[(entitiesByContainerID.Length*150+10)/100];
         System.Array.Copy(entitiesByContainerID, tmpArray, entitiesByContainerID.Length);
         entitiesByContainerID = tmpArray;
      }

      // Container ID is the slot index; slots 0..entityCounter-1 are always filled, with no gaps.
      int index = entityCounter++;
      entitiesByContainerID[index] = e;
      isCoveringDirty = true;

      // Set (and optionally load) the entity.

      e.OnContainerIsSet(this, index);

      // Immediate processing.

      if (EntityProcessing == EntityProcessings.Immediate)
      {
         // Raising the counter makes removals or deletions triggered by this call be deferred as
         // actions.
         processingCounter++;
         e.OnProcessing(0.0f);
         processingCounter--;
      }

      ImmediateCoveringRefreshing();
   }

   public void RemoveEntity(EntityCore e)
   {
      if (e == null)
         return;
      if (!e.IsContained)
         return;
      if (!e.IsContainedBy(this))
      {
         e.Container.RemoveEntity(e);
         return;
      }

      isCoveringDirty = true;

      // Set to remove later.
      if (IsProcessing)
      {
         e.SetAction(EntityCore.Actions.Removing);
         // On immediate update.
         ImmediateCoveringRefreshing();
         return;
      }
      
      // Swap-with-last removal keeps slots packed, so the moved entity gets a new container ID
      // below.
      int index = e.ContainerID;
      if ((index < 0) || (index >= entityCounter))
         throw new UnityException("Wrong container ID found in entity (can't be removed):"+e);

      // Make this entity the last one.
      if (index < entityCounter-1)
      {
         // Pop the last entity.
         int lastIndex = entityCounter-1;
         EntityCore lastEntity = entitiesByContainerID[lastIndex];
         entitiesByContainerID[lastIndex] = null;

         // Move this entity at the last place.
         entitiesByContainerID[index] = lastEntity;
         // Tells the moved entity its new index; since the container is unchanged, only its ID is
         // refreshed.
         lastEntity.OnContainerIsSet(this, index);
      }
      else
      {
         entitiesByContainerID[index] = null;
      }

      // Final removing.
      entityCounter--;
      // Called after the counter drops so the entity sees itself as already gone from the slots.
      e.OnContainerIsRemoved(this);

      // On immediate update.
      ImmediateCoveringRefreshing();
   }

   public void DeleteEntity(EntityCore e)
   {
      if (e == null)
         return;

      isCoveringDirty = true;

      // Set to delete later.
      if (IsProcessing)
      {
         e.SetAction(EntityCore.Actions.Deleting);
         return;
      }

      // Final deleting.

      RemoveEntity(e);
      // Removal must come first, or the destroy hook would remove the entity again through its
      // container.
      Toolkit.Destroy(e);
   }

   // Processing.

   private void ImmediateProcessingOnEntities()
   {
      if (EntityProcessing != EntityProcessings.Immediate)
         return;
      ProcessingOnEntities();
   }

   private void UpdateProcessingOnEntities()
   {
      // Check options.
      if ((EntityProcessing != EntityProcessings.EveryUpdate) && (EntityProcessing != EntityProcessings.Immediate))
         return; // Stop here.

      ProcessingOnEntities(Time.deltaTime);
   }

   /// <summary>
   /// The first pass only advances entities; removals requested during it are marked and applied in
   /// the second pass.
   /// </summary>
   private void ProcessingOnEntities(float time = 0.0f)
   {
      // First update.

      processingCounter++;
      for (int i=0; i<entityCounter; i++)
      {
         EntityCore entity = entitiesByContainerID[i];
         if (entity != null)
            entity.OnProcessing(time);
      }
      processingCounter--;

      // Second update.

      for (int i=entityCounter-1; i>=0; i--)
      {
         // A removal can shrink the count below the current index, so stale indices are skipped.
         if (i >= entityCounter)
            continue;
         EntityCore entity = entitiesByContainerID[i];
         if (entity != null)
         {
            if (entity.Action == EntityCore.Actions.Removing)
               RemoveEntity(entity);
            else if (entity.Action == EntityCore.Actions.Deleting)
            {
               RemoveEntity(entity);
               Toolkit.Destroy(entity);
            }
            else
            {
               // Nothing to do.
            }
         }
      }
   }

   // Filtering.

   private void LoadFiltering()
   {}

   private void DeleteFiltering()
   {
      filteredEntities.Clear();
      filteredEntitiesNext.Clear();
   }

   private List<EntityCore> filteredEntities = new List<EntityCore>();
   private List<EntityCore> filteredEntitiesNext = new List<EntityCore>();

   /// <summary>
   /// Starts a new query over all contained entities; the result lists are shared and reused, so
   /// each query overwrites the last.
   /// </summary>
   public EntityContainer Filter
   {
      get
      {
         // Get all entities.
         filteredEntities.Clear();
         for (int i=0; i<entityCounter; i++)
            filteredEntities.Add(entitiesByContainerID[i]);
         // Set as empty results.
         filteredEntitiesNext.Clear();
         // Continue with a fluent interface.
         return this;
      }
   }

   /// <summary>
   /// After a filter step, the kept items become the current list and the other list is cleared for
   /// the next step.
   /// </summary>
   private void SwapFilteredList()
   {
      // Get results.
      List<EntityCore> prevList = filteredEntitiesNext;
      // Replace first list with scrutined (second) list.
      filteredEntitiesNext = filteredEntities;
      // Replace second list with result (first) list, and clear it.
      filteredEntities = prevList;
      filteredEntitiesNext.Clear();
   }

   // Filtering by name. 

   public EntityContainer By(EntityCore.Types type, bool isTrue=true)
   {
      for (int i=0; i<filteredEntities.Count; i++)
      {
         EntityCore e = filteredEntities[i];
         if ((e.Type == type) == isTrue)
            filteredEntitiesNext.Add(e);
      }
      SwapFilteredList();
      return this;
   }

   public EntityContainer Skip(EntityCore.Types type)
   {
      return By(type, false);
   }

   public EntityContainer By(string kind, bool isTrue=true)
   {
      for (int i=0; i<filteredEntities.Count; i++)
      {
         EntityCore e = filteredEntities[i];
         if ((e.Kind == kind) == isTrue)
            filteredEntitiesNext.Add(e);
      }
      SwapFilteredList();
      return this;
   }

   public EntityContainer Skip(string kind)
   {
      return By(kind, false);
   }

   public EntityContainer By(Color color, bool isTrue=true)
   {
      for (int i=0; i<filteredEntities.Count; i++)
      {
         EntityCore e = filteredEntities[i];
         if ((e.Color == color) == isTrue)
            filteredEntitiesNext.Add(e);
      }
      SwapFilteredList();
      return this;
   }

   public EntityContainer Skip(Color color)
   {
      return By(color, false);
   }

   public EntityContainer By(EntityCore.Placements placement, bool isTrue=true)
   {
      for (int i=0; i<filteredEntities.Count; i++)
      {
         EntityCore e = filteredEntities[i];
         if ((e.Placement == placement) == isTrue)
            filteredEntitiesNext.Add(e);
      }
      SwapFilteredList();
      return this;
   }

   public EntityContainer Skip(EntityCore.Placements placement)
   {
      return By(placement, false);
   }

   public EntityContainer By(EntityCore.Actions action, bool isTrue=true)
   {
      for (int i=0; i<filteredEntities.Count; i++)
      {
         EntityCore e = filteredEntities[i];
         if ((e.Action == action) == isTrue)
            filteredEntitiesNext.Add(e);
      }
      SwapFilteredList();
      return this;
   }

   public EntityContainer Skip(EntityCore.Actions action)
   {
      return By(action, false);
   }

   /// <summary>
   /// Removes only the first match and does not swap lists, unlike the other filters.
   /// </summary>
   public EntityContainer Skip(EntityCore entity)
   {
      for (int i=0; i<filteredEntities.Count; i++)
      {
         EntityCore e = filteredEntities[i];
         if (e == entity)
         {
            filteredEntities.RemoveAt(i);
            break; // Stop here.
         }
      }
      return this;
   }

   // Getting results.

   public List<EntityCore> Results
   { get { return filteredEntities; } }

   public List<EntityCore> ResultsCopy
   {
      get
      {
         List<EntityCore> res = new List<EntityCore>();
         for (int i=0; i<filteredEntities.Count; i++)
            res.Add(filteredEntities[i]);
         return res;
      }
   }

   public EntityCore ResultOne
   {  get { return filteredEntities.Count > 0 ? filteredEntities[0] : null; } }

   public T GetResult<T>() where T:EntityCore
   { 
      if (filteredEntities.Count <= 0)
         return null;
      for (int i=0; i<filteredEntities.Count; i++)
      {
         EntityCore e = filteredEntities[i];
         if (e is T)
            return (T)e;
      }
      return null; // Nothing found.
   }

   public List<T> GetResults<T>(List<T> copyHere = null) where T:EntityCore
   {
      if (copyHere == null)
         copyHere = new List<T>();
      if (filteredEntities.Count <= 0)
         return copyHere;
      for (int i=0; i<filteredEntities.Count; i++)
      {
         EntityCore e = filteredEntities[i];
         if (!(e is T))
            continue;
         copyHere.Add((T)e);
      }
      return copyHere;
   }

   // Covering
   
   private Collider2D[] mContactColliders = new Collider2D[10];

   private Collider2D[] ContactColliders
   {
      get
      {
         // Sized to the entity capacity, so each overlap query can list at least that many
         // colliders.
         if (mContactColliders.Length < entitiesByContainerID.Length)
         {
            Collider2D[] tmpArray = new Collider2D[entitiesByContainerID.Length+10];
            System.Array.Copy(mContactColliders, tmpArray, mContactColliders.Length);
            mContactColliders = tmpArray;
         }
         return mContactColliders;
      }
   }

   protected bool isCoveringDirty = true;

   // Load covering management.

   private void LoadCovering()
   {
      // Initialize as dirty (to update initial covering).
      isCoveringDirty = true;
      // Apply on immediate.
      ImmediateCoveringRefreshing();
   }

   public void SetCoveringAsDirty()
   {
      // Set covering as dirty.
      isCoveringDirty = true;
      // Apply on immediate.
      ImmediateCoveringRefreshing();
   }

   private void ImmediateCoveringRefreshing()
   {
      // Check options.
      if (CoveringRefreshing != CoveringRefreshings.Immediate)
         return; // Stop here.

      // Refresh dirty covering management.
      RefreshCovering();
   }

   private void UpdateCoveringRefreshing()
   {
      // Check options.
      if ((CoveringRefreshing != CoveringRefreshings.EveryUpdate) && (CoveringRefreshing != CoveringRefreshings.Immediate))
         return; // Stop here.

      // Refresh dirty covering management.
      RefreshCovering();
   }

   /// <summary>
   /// Raises the processing counter so entities that request removal from their covering callbacks
   /// are deferred during the loop.
   /// </summary>
   public void RefreshCovering(bool isForced=false)
   {
      // Ignore when not dirty.
      if (!isCoveringDirty && !isForced)
         return; // Stop here.

      // Initialize update.
      isCoveringDirty = false;

      // Update covering from all entities.

      processingCounter++;
      for (int i=0; i<entityCounter; i++)
      {
         EntityCore entity = entitiesByContainerID[i];
         if (entity != null)
            RefreshCovering(entity);
      }
      processingCounter--;
   }

   public void RefreshCovering(EntityCore e)
   {
      if (e == null)
      {
         // Update all.
         RefreshCovering(true);
         return; // Stop here.
      }

      // Check coverable shape.
      if (e.CoverableShape == null)
      {
         e.IsCovered = false;
         return; // Stop here.
      }

      // Setup trigger contacting.
      ContactFilter2D filterContact = new ContactFilter2D();
      // Only colliders with depth from -1000 up to the shape's own z count as covering.
      filterContact.SetDepth(-1000.0f, e.CoverableShape.transform.position.z);
      filterContact.SetLayerMask(CoveringMask);
      Collider2D[] contactColliders = ContactColliders;

      // Check contacts.
      int contactCounter = Physics2D.OverlapCollider(e.CoverableShape, filterContact, contactColliders);
      for (int i=0; i<contactCounter; i++)
      {
         // Get next contact.
         Collider2D contactCollider = contactColliders[i];
         if (contactCollider == null)
            continue;

         // Get entity owner from the contact.

         EntityCore coveringEntity = Toolkit.GetAnyParent<EntityCore>(contactCollider);
         // Check self-covering.
         if ((coveringEntity == null) || (coveringEntity == e))
            continue;
         // Accept to cover.
         if (!coveringEntity.OnCoveringOn(e))
            continue;
         // Accept to be covered.
         if (!e.OnCoverableBy(coveringEntity))
            continue;

         // Mark as covered and stop here.
         e.IsCovered = true;
         return;
      }

      // Mark as uncovered.
      e.IsCovered = false;
   }

   /// <summary>
   ///  Events
   /// <summary>

   protected override void OnComponentIsLoading()
   {
      // Ancestor.
      base.OnComponentIsLoading();

      // Load child components.
      LoadEntities();
      LoadFiltering();
      LoadCovering();
   }

   protected override void OnComponentIsDestroying()
   {
      // Delete child components.
      DeleteFiltering();
      // By default entities outlive their container and only lose their registration.
      if (IsDestroyEntitiesAfterContainer)
         DeleteEntities();

      // Ancestor.
      base.OnComponentIsDestroying();
   }

   protected void Update()
   {
      // Refresh covering management if needed.
      UpdateCoveringRefreshing();

      // Update entities.
      UpdateProcessingOnEntities();
   }

}

} // Union.Common
