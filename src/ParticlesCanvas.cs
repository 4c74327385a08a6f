/*
 * Starts the particle producer with -1f when the canvas is shown, and stops it when the canvas is
 * hidden, in each case before the base animation.
 */
using System.Collections;
using System.Collections.Generic;
using PRIVINO;

public class ParticlesCanvas : UICanvas
{
    public ParticlesProducer    particles;

    public override IEnumerator Show()
    {
        particles.showProduction(-1f);
        return base.Show();
    }

    public override IEnumerator Hide()
    {
        particles.stop();
        return base.Hide();
    }
}
