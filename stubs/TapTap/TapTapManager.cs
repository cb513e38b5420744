// Stand-in for the TapTap sign-in service, which is not rebuilt: signs in a guest with a new id and
// no nickname, sex or head url; the anti-addiction check lets the player through.
using System;

public class TapTapManager
{
    public void TabTapLogin(Action<string, string, string, string> done) => done(Guid.NewGuid().ToString("N"), "", "", "");

    public void AntiAddiction(Action done) => done();
}
