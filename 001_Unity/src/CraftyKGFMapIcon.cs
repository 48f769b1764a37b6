/// <summary>
/// The minimap icon of a building model. It is off in the model: preview copies of a building
/// (PlacedBuilding.ShowMode) keep it off, and a building standing in a scene switches it on in
/// PlacedBuilding.Start, so only the buildings of the scene show on the map.
/// </summary>
public class CraftyKGFMapIcon : KGFMapIcon {
}
