/// <summary>Listens to the server views registered with ViewSystem.</summary>
public interface IDataViewListener
{
    void on_create_view(string view_id, int capacity);
    void on_delete_view(string view_id);
    void on_view_property(string view_id, int count);
    void on_view_addObject(string view_id, string obj_index);
    void on_view_removeObject(string view_id, string obj_index);
}
