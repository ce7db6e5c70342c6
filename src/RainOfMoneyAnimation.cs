using System.Collections;
using UnityEngine;

// Banknotes falling over the screen while the factory is being sold (prestige)
public class RainOfMoneyAnimation : Singleton<RainOfMoneyAnimation>
{
    protected RainOfMoneyAnimation() {}

    public void Play(float duration)
    {
        // Each call makes its own instance, so overlapping calls each end after their own
        // duration.
        GameObject rain = Instantiate(Resources.Load("Animations/Rain of money") as GameObject, transform);
        StartCoroutine(Stop(rain, duration));
    }

    private IEnumerator Stop(GameObject rain, float duration)
    {
        yield return new WaitForSeconds(duration);
        Destroy(rain);
    }
}
