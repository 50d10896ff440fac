/*
 * Turns physics collisions into Item impact sounds, ignoring any collision before gameTime reaches
 * 4. It passes along the Person when the other object is tagged Prey.
 */
using UnityEngine;

public class ItemSounds : MonoBehaviour
{
    Item item;
    void Awake()
    {
        item = GetComponent<Item>();
    }
    private void OnCollisionEnter(Collision collision)
    {
        if (GameManager.instance.sceneData.gameTime < 4)
        {
            return;
        }
        Person character = null;
        if (collision.transform.CompareTag("Prey"))
        {
            character = collision.transform.GetComponent<Person>();
        }
        item.SoundImpact(character);
    }
}
