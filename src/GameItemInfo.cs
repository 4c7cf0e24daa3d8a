/*
 * Console command that describes game items. Given a label, it prints that item's id, title and
 * each attribute. Given no label, it lists every id and title.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameItemInfo : UnityCommand
{
    /// <summary>
    /// gameItemInfo <optionalGameItemLabel>
    /// </summary>
    public override string ExecuteMethod(string[] options)
    {
        List<GameItem> items = GameItemManager.Instance.AllGameItems;

        // A null list gives the "not found" reply. An empty list gives only the trailer line, or
        // an empty string when a label was given.
        if (items != null)
        {
            string result = string.Empty;
            Enums.GameItemAttributeTypes attr;
            if (options.Length > 0)
            {
                // This is a linear search that stops at the first matching id, so a duplicate id
                // shows only its first item. No match leaves result empty, and an empty string is
                // returned.
                foreach (GameItem gameItem in items)
                {
                    if(gameItem.GameItemId == options[0])
                    {
                        result += gameItem.GameItemId + " \t " + gameItem.Title + " \n";
                        foreach (GameItemAttribute att in gameItem.Attributes)
                        {
                            attr = att.GameItemAttributeType;
                            result += "\n------ " + attr.ToString() + " : " + att.Value;
                        }
                        
                        break;
                    }
                }
            }
            else
            {
                foreach (GameItem gameItem in items)
                {
                    result += gameItem.GameItemId + " \t " + gameItem.Title + " \n";
                }

                result += "\nNo game item label specified, displayed all game item labels and titles.";
            }
            
            return result;
        }

        return "No Game Items found";
    }
}
