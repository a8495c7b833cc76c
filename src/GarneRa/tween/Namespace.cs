namespace GarneRa.tween
{
    // Imported by the level objects; nothing in it is used anymore.
}
