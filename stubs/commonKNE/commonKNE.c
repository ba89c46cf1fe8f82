/*
 * Stand-in for the product's native library commonKNE: the vendor-ID check that licenses partner
 * programs. There is no valid vendor ID here: every ID is refused with a negative result.
 */
int CheckFactoryID(const char *strHerstellerID)
{
    (void)strHerstellerID;
    return -1;
}
