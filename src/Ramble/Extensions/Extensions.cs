// RoomOddball.cs imports this namespace but calls nothing from it: the Reparent it uses is the
// global GameObjectExtensions one, so nothing is declared here (a second Reparent would make that
// call ambiguous).
namespace Ramble.Extensions
{
}
