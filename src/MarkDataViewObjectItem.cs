/*
 * Holds one mark entry: its client config, level, view object index and ID.
 */
using Galletro.Client.Logic.Data;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public class MarkDataViewObjectItem
{
    public Mark markClient;
    public int level;
    public int obj_index;
    public string markID;

}
