/// <summary>Containers of the player.</summary>
public enum ContainerProp
{
    Bag = 17,
}
