/*
 * Exercises LockManager across two kinds of session on one project: the project's own manager acts
 * as a desktop window, and a second manager built with an IHttpContextAccessor acts as a web
 * session. ProcessKeepAlive is called before any lock is taken. The tests cover a refusal whose
 * message names the holding machine, a nested lock that keeps the item held after the inner one is
 * disposed, and an object permission save after which the web session gets an editable lock.
 */
using Microsoft.AspNetCore.Http;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;
using Xunit;

namespace SybeNix.Tests.Runtime.Projects;

public class LockingTests
{
    /// <summary>
    /// Accessor whose HttpContext stays null; passing it to LockManager gives the second lock
    /// holder used against the project's own manager.
    /// </summary>
    sealed class WebSession : IHttpContextAccessor
    {
        public HttpContext? HttpContext { get; set; }
    }

    [Fact]
    public void A_web_session_is_refused_an_item_that_a_desktop_window_holds()
    {
        using var p = new TemporaryProject();
        var unit = p.Project.TestUnitManager.CreateNewTestUnit();
        unit.Title = "Checkout";
        unit.Store();
        p.Project.LockManager.ProcessKeepAlive();
        using var held = p.Project.LockManager.Lock(unit);

        // The web-session manager requests the same unit while the desktop lock is still held, and
        // the thrown LockException is kept so its message can be inspected.
        var refused = Assert.Throws<LockException>(() => new LockManager(p.Project, new WebSession()).Lock(unit));

        Assert.True(held.CanEdit);
        Assert.Contains(Environment.MachineName, refused.Message);
    }

    [Fact]
    public void An_item_locked_twice_stays_locked_after_the_inner_lock_is_released()
    {
        using var p = new TemporaryProject();
        var unit = p.Project.TestUnitManager.CreateNewTestUnit();
        unit.Title = "Checkout";
        unit.Store();
        p.Project.LockManager.ProcessKeepAlive();
        using var outer = p.Project.LockManager.Lock(unit);
        // The inner lock is taken and released immediately, while the outer lock must still block
        // the web session.
        p.Project.LockManager.Lock(unit).Dispose();

        Assert.Throws<LockException>(() => new LockManager(p.Project, new WebSession()).Lock(unit));
    }

    [Fact]
    public void Saving_an_object_permission_releases_the_lock_on_its_test_unit()
    {
        using var p = new TemporaryProject();
        var unit = p.Project.TestUnitManager.CreateNewTestUnit();
        unit.Title = "Checkout";
        unit.Store();
        var group = p.Project.UserManager.CreateNewUserGroup();
        group.Name = "Testers";
        group.Store();
        p.Project.LockManager.ProcessKeepAlive();

        // After this save succeeds, the web session below must get an editable lock, so no lock on
        // the unit may remain afterwards.
        Assert.True(new ProjectObjectPermissionService().Save(p.Project, p.User, "unit", unit.ID, 0, group.ID, 1, false).IsSuccess);

        using var web = new LockManager(p.Project, new WebSession()).Lock(unit);
        Assert.True(web.CanEdit);
    }
}
