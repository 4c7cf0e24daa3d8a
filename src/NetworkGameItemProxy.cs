/*
 * Abstract source of all game items: FetchAllGameItems reports back through the succeeded or
 * failed event.
 */
using System;
using System.Collections.Generic;

public abstract class NetworkGameItemProxy
{
    #region Events
    public abstract event Action<List<GameItem>> FetchGameItemsSucceeded;
    public abstract event Action<string> FetchGameItemsFailed;
    #endregion

    #region Public Methods
    public abstract void FetchAllGameItems();
    #endregion
}
