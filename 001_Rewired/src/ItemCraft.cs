using System.Collections.Generic;
using UnityEngine;

/* PRODUCTION AND COSTS */

public class ItemCraft
{
  /// <summary>
  /// Just for routing results.
  /// </summary>
  public enum CRAFT_STATUS
  {
    CANT_PLACE_NO_RESOURCES, // after calculation, when there was not enough resources
    CANT_PLACE_INVENTORY_FULL, // after calculation, when the inventory is already full
    FULLY_DONE, // OK
    PARTIALLY_DONE, // crafted, but something was missing
    LIMIT_REACHED // stock limit reached
  }

  /// <summary>
  /// PlaceOrderResult returns three kind of data:
  /// FULLY_DONE - no issues, produced items, took items, produced items willbe in the DB
  /// PARTIALLY_DONE - produced at least something, produced items, took items, produced items willbe in the DB.
  /// CANT_PLACE_NO_RESOURCES - nothing produced, taken items don't exist;
  /// CANT_PLACE_INVENTORY_FULL - nothing produced or taken.
  /// </summary>
  public class CraftResultRecord
  {
    public List<ResourceContainer.StoredItem> producedItems;
    public List<ResourceContainer.StoredItem> takenItems;
    public CRAFT_STATUS craftStatus;

    public CraftResultRecord()
    {
      producedItems = new List<ResourceContainer.StoredItem>();
      takenItems = new List<ResourceContainer.StoredItem>();
      craftStatus = CRAFT_STATUS.FULLY_DONE;
    }
  }

  /// <summary>
  /// Recipe is used to store what resources need and will be produced.
  /// </summary>
  public class Recipe
  {
    public ResourceContainer.StoredItem[] requirements;
    public ResourceContainer.StoredItem[] results;

    public Recipe(ResourceContainer.StoredItem[] _requirements, ResourceContainer.StoredItem[] _results)
    {
      requirements = _requirements;
      results = _results;
    }
  }

  /// <summary>
  /// Checks the craft without changing the container: it adds and removes trial amounts, then
  /// undoes them.
  /// </summary>
  public static CraftResultRecord DetermineCraftResult(ItemCraft.Recipe recipe, int requestedAmount, int limit, ResourceContainer activeContainer, ResourceLoader activeLoader, int extraAmount)
  {
    CraftResultRecord placeOrderResult = new CraftResultRecord();
    placeOrderResult.craftStatus = CRAFT_STATUS.FULLY_DONE;

    int amount = requestedAmount;

    // The limit counts only the first result item.
    int currentResultAmount = activeContainer.CountAmount(recipe.results[0].key); // just first. if requirements are different, what is final item here?

    if(limit > -1)
    {
      if (currentResultAmount >= limit)
      {
        amount = 0;
      }
      else if ( (currentResultAmount + extraAmount) + requestedAmount * recipe.results[0].amount > limit)
      {
        // Rounds up, so with limit 10, current 7 and 2 per craft, amount is 2 and the output may
        // overshoot to 11.
        amount = Mathf.CeilToInt((limit - currentResultAmount) / (float)recipe.results[0].amount);
      }
    }

    if (amount > 0)
    {
      for (int i = 0; i < recipe.requirements.Length; i++)
      {
        int amountResults = activeContainer.CountAmount(recipe.requirements[i].key);
        if (amountResults < recipe.requirements[i].amount * amount)
        {
          // Lowers the amount to what this requirement allows; later requirements can lower it
          // further.
          amount = amountResults / recipe.requirements[i].amount;
          if (amount == 0)
          {
            placeOrderResult.craftStatus = CRAFT_STATUS.CANT_PLACE_NO_RESOURCES;
            break;
          }
          else
          {
            placeOrderResult.craftStatus = CRAFT_STATUS.PARTIALLY_DONE;
          }
        }
      }
    }
    else
    {
      placeOrderResult.craftStatus = CRAFT_STATUS.LIMIT_REACHED;
    }

    // What each result's trial add really put in, which the undo below takes out again.
    List<int> trialAdded = new List<int>();
    if (amount > 0)
    {
      for (int i = 0; i < recipe.requirements.Length; i++)
      {
        int removed = activeContainer.RemoveItem(recipe.requirements[i].key, recipe.requirements[i].amount * amount);
        placeOrderResult.takenItems.Add(new ResourceContainer.StoredItem(recipe.requirements[i].key, removed)); // record that take was made
      }

      for (int i = 0; i < recipe.results.Length; i++)
      {
        int count = recipe.results[i].amount * amount;

        // Adds for real to learn how much fits, reading notAdded.
        ResourceContainer.AddRecord record = activeContainer.Add(recipe.results[i].key, count, activeLoader.GetStackSize(recipe.results[i].key));
        trialAdded.Add(count - record.notAdded);

        // not all has met the inventory

        if(record.notAdded == count)
        {
          placeOrderResult.craftStatus = CRAFT_STATUS.CANT_PLACE_INVENTORY_FULL;
          amount = 0;
          break;
        }
        else if(record.notAdded > 0)
        {
          placeOrderResult.craftStatus = CRAFT_STATUS.PARTIALLY_DONE; // due to inventory being full.
        }

        if(limit > -1)
        {
          if (currentResultAmount + (count - record.notAdded) > limit)
          {
            // Caps the recorded count to the limit.
            count = limit - currentResultAmount;
          }
        }

        placeOrderResult.producedItems.Add(new ResourceContainer.StoredItem(recipe.results[i].key, count - record.notAdded)); // record what was added
      }
    }

    for (int i = 0; i < trialAdded.Count; i++)
    {
      // Undoes the trial adds.
      activeContainer.RemoveItem(recipe.results[i].key, trialAdded[i]);
    }

    for (int i = 0; i < placeOrderResult.takenItems.Count; i++)
    {
      // Gives back the trial removals plus extraAmount for each taken item.
      activeContainer.Add(placeOrderResult.takenItems[i].key, placeOrderResult.takenItems[i].amount + extraAmount, activeLoader.GetStackSize(placeOrderResult.takenItems[i].key)); // refilling "no change"
    }

    return placeOrderResult;
  }

  /// <summary>
  /// Does the trial first, then applies takes and adds only for full or partial success, and
  /// rearranges stacks.
  /// </summary>
  public static CraftResultRecord CraftItem(ItemCraft.Recipe recipe, int requestedAmount, int limit, ResourceContainer activeContainer, ResourceLoader activeLoader, int extraAmount = 0)
  {
    CraftResultRecord placeOrderResult = DetermineCraftResult(recipe, requestedAmount, limit, activeContainer, activeLoader, extraAmount);

    if (placeOrderResult.craftStatus == CRAFT_STATUS.FULLY_DONE ||
      placeOrderResult.craftStatus == CRAFT_STATUS.PARTIALLY_DONE)
    {
      foreach (ResourceContainer.StoredItem taken in placeOrderResult.takenItems)
      {
        activeContainer.RemoveItem(taken.key, taken.amount, true);
      }
      foreach (ResourceContainer.StoredItem produced in placeOrderResult.producedItems)
      {
        activeContainer.Add(produced.key, produced.amount, activeLoader.GetStackSize(produced.key));
      }
      activeContainer.AutoArrange();
    }
    return placeOrderResult;
  }
   
}
