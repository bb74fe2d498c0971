using FluffyUnderware.DevTools;

namespace FluffyUnderware.Curvy.Controllers
{
}
