/*
 * Renders the root page view with the running version passed in ViewBag.Version.
 */
namespace Server.Controllers;

[ApiControllerAttribute]
[Route("/")]
public class HomeController(IAppHelperService appHelperService) : Controller
{
    private readonly IAppHelperService _appHelperService = appHelperService;

    [HttpGet]
    public IActionResult Index()
    {
        ViewBag.Version = _appHelperService.RuntimeVersion;
        return View();
    }
}
