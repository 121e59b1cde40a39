// Stand-in for uniSWF (pumpkin.geom, pumpkin.media): the game imports these namespaces but uses none of their
// types; a namespace of another assembly exists for the compiler only if it holds a type, hence these markers.
namespace pumpkin.geom
{
	internal static class Marker
	{
	}
}

namespace pumpkin.media
{
	internal static class Marker
	{
	}
}
