/*
 * Distinguishes one-to-many from many-to-many relations between entities.
 */
namespace LanteTec.Model
{
    public enum EntityRelationType
    {
        OneToMany,
        ManyToMany
    }
}
