// Stand-in for ISSLib: the event delegate used by tags, clients and lists.
namespace ISSLib.Delegates
{
    public delegate void DataEventHandler(object sender, object data);
}
