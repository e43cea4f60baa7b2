
/*
 * Handles the answer to the delete-posting prompt: only a Yes whose data string parses as a key
 * already in the current tab's Board postings sends the delete request, and
 * NetworkCallback.DeletePosting handles the response.
 */
namespace Tip
{
    class MessageBoxCallback : CallBackBase
    {
        public static void DeletePosting(int buttonIndex, string data)
        {
            if(buttonIndex == (int)UIMessageBoxBase.Answer.Yes)
            {
                object dataRef = null;
                if (ui.GetDataRef((int)ui.CurrentLODTab, ref dataRef, typeof(Board)))
                {
                    var refData = dataRef as Board;
                    uint dungeonKey = 0;
                    if (uint.TryParse(data, out dungeonKey))
                    {
                        if (refData.postings.ContainsKey(dungeonKey))
                        {
                            NetworkManager.Instance.Call(NetworkCallback.DeletePosting, "DungeonBoardService.deletePosting", dungeonKey);
                        }
                    }
                }
            }
        }
    }
}
